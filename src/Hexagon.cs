/*
 * Hex grid math in cube coordinates. Hex holds integer cells with q + r + s = 0, and FractionalHex
 * holds exact positions between cells and rounds them back to cells. Layout, with an Orientation,
 * converts between cells and 2D points: PixelToHex followed by HexRound finds the cell under a
 * point, and HexToPixel gives a cell's centre.
 */
using System.Collections.Generic;
using System;

/// <summary>
/// Immutable pair of doubles for a 2D position.
/// </summary>
public struct Point
{
    public readonly double x;
    public readonly double y;

    public Point(double x, double y)
    {
        this.x = x;
        this.y = y;
    }
}

public struct Hex
{
    public readonly int q;
    public readonly int r;
    public readonly int s;

    /// <summary>
    /// Six unit steps, indexed 0 to 5; with the pointy Layout and y up, they run clockwise from the
    /// right. Any other index throws.
    /// </summary>
    public static List<Hex> directions = new List<Hex>()
    {
        new Hex(1, 0, -1),
        new Hex(1, -1, 0),
        new Hex(0, -1, 1),
        new Hex(-1, 0, 1),
        new Hex(-1, 1, 0),
        new Hex(0, 1, -1),
    };

    /// <summary>
    /// The six cells two steps away, each lying between a pair of neighbours.
    /// </summary>
    public static List<Hex> diagonals = new List<Hex>()
    {
        new Hex(2, -1, -1),
        new Hex(1, -2, 1),
        new Hex(-1, -1, 2),
        new Hex(-2, 1, 1),
        new Hex(-1, 2, -1),
        new Hex(1, 1, -2),
    };

    /// <summary>
    /// s isn't checked; callers pass −q − r to keep the sum at zero.
    /// </summary>
    public Hex(int q, int r, int s)
    {
        this.q = q;
        this.r = r;
        this.s = s;
    }

    public static Hex Add(Hex a, Hex b)
    {
        return new Hex(a.q + b.q, a.r + b.r, a.s + b.s); 
    }

    public static Hex Subtract(Hex a, Hex b)
    {
        return new Hex(a.q - b.q, a.r - b.r, a.s - b.s);
    }

    public static Hex Scale(Hex a, int k)
    {
        return new Hex(a.q * k, a.r * k, a.s * k);
    }

    public static Hex Direction(int direction)
    {
        return directions[direction];
    }

    public static Hex Neighbor(Hex hex, int direction)
    {
        return Add(hex, Direction(direction));
    }

    public static Hex DiagonalNeighbor(Hex hex, int direction)
    {
        return Add(hex, diagonals[direction]);
    }

    /// <summary>
    /// Each step changes two coordinates by one, hence the halving. Example: (2, −1, −1) has length
    /// 4 / 2 = 2.
    /// </summary>
    public static int Length(Hex hex)
    {
        return (Math.Abs(hex.q) + Math.Abs(hex.r) + Math.Abs(hex.s)) / 2;
    }

    public static int Distance(Hex a, Hex b)
    {
        return Length(Subtract(a, b));
    }
}

public struct FractionalHex
{
    public readonly double q;
    public readonly double r;
    public readonly double s;

    public FractionalHex(double q, double r, double s)
    {
        this.q = q;
        this.r = r;
        this.s = s;
    }

    /// <summary>
    /// Rounds each coordinate, then recomputes the one with the largest rounding error from the
    /// other two to restore a zero sum. Example: (0.4, 0.4, −0.8) rounds to (0, 0, −1) with errors
    /// 0.4, 0.4 and 0.2; q's error isn't strictly largest, so r is recomputed, giving (0, 1, −1).
    /// Math.Round sends .5 to the even integer.
    /// </summary>
    public static Hex HexRound(FractionalHex h)
    {
        int qi = (int)(Math.Round(h.q));
        int ri = (int)(Math.Round(h.r));
        int si = (int)(Math.Round(h.s));
        double q_diff = Math.Abs(qi - h.q);
        double r_diff = Math.Abs(ri - h.r);
        double s_diff = Math.Abs(si - h.s);

        if (q_diff > r_diff && q_diff > s_diff)
        {
            qi = -ri - si;
        }
        else
        {
            if (r_diff > s_diff)
            {
                ri = -qi - si;
            }
            else
            {
                si = -qi - ri;
            }
        }

        return new Hex(qi, ri, si);
    }

    public static FractionalHex HexLerp(FractionalHex a, FractionalHex b, double t)
    {
        return new FractionalHex(a.q * (1.0 - t) + b.q * t, a.r * (1.0 - t) + b.r * t, a.s * (1.0 - t) + b.s * t);
    }

    /// <summary>
    /// Returns the N + 1 cells from a to b inclusive. The nudge moves the line off cell edges so
    /// that ties round one way, and Max(N, 1) keeps a == b from dividing by zero, returning just a.
    /// </summary>
    public static List<Hex> HexLinedraw(Hex a, Hex b)
    {
        int N = Hex.Distance(a, b);
        FractionalHex a_nudge = new FractionalHex(a.q + 0.000001, a.r + 0.000001, a.s - 0.000002);
        FractionalHex b_nudge = new FractionalHex(b.q + 0.000001, b.r + 0.000001, b.s - 0.000002);
        List<Hex> results = new List<Hex>();

        double step = 1.0 / Math.Max(N, 1);
        for (int i = 0; i <= N; i++)
        {
            results.Add(FractionalHex.HexRound(HexLerp(a_nudge, b_nudge, step * i)));
        }
        return results;
    }
}

public struct Orientation
{
    public readonly double f0;
    public readonly double f1;
    public readonly double f2;
    public readonly double f3;
    public readonly double b0;
    public readonly double b1;
    public readonly double b2;
    public readonly double b3;

    /// <summary>
    /// f is the hex-to-pixel matrix and b its inverse.
    /// </summary>
    public Orientation(double f0, double f1, double f2, double f3, double b0, double b1, double b2, double b3)
    {
        this.f0 = f0;
        this.f1 = f1;
        this.f2 = f2;
        this.f3 = f3;
        this.b0 = b0;
        this.b1 = b1;
        this.b2 = b2;
        this.b3 = b3;
    }
}

/// <summary>
/// Maps hexes to points and back. Size is the centre-to-corner distance; y grows upward.
/// </summary>
public struct Layout
{
    public readonly Orientation orientation;
    public readonly Point size;
    public readonly Point origin;

    /// <summary>
    /// Pointy-top hexes: rows are 1.5 × size apart and each row is shifted half a hex right.
    /// </summary>
    public static Orientation pointy = new Orientation(Math.Sqrt(3.0), Math.Sqrt(3.0) / 2.0, 0.0, 3.0 / 2.0, Math.Sqrt(3.0) / 3.0, -1.0 / 3.0, 0.0, 2.0 / 3.0);

    public Layout(Orientation orientation, Point size, Point origin)
    {
        this.orientation = orientation;
        this.size = size;
        this.origin = origin;
    }

    /// <summary>
    /// Example with the pointy orientation, size 1 and origin 0: (1, 0) maps to (1.732, 0) and (0,
    /// 1) to (0.866, 1.5).
    /// </summary>
    public static Point HexToPixel(Layout layout, Hex h)
    {
        Orientation M = layout.orientation;
        double x = (M.f0 * h.q + M.f1 * h.r) * layout.size.x;
        double y = (M.f2 * h.q + M.f3 * h.r) * layout.size.y;
        return new Point(x + layout.origin.x, y + layout.origin.y);
    }

    /// <summary>
    /// Inverse of HexToPixel; the result is fractional and needs HexRound to become a cell.
    /// </summary>
    public static FractionalHex PixelToHex(Layout layout, Point p)
    {
        Orientation M = layout.orientation;
        double x = (p.x - layout.origin.x) / layout.size.x;
        double y = (p.y - layout.origin.y) / layout.size.y;
        double q = M.b0 * x + M.b1 * y;
        double r = M.b2 * x + M.b3 * y;
        return new FractionalHex(q, r, -q - r);
    }
}
