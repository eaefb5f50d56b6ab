using UnityEngine;

namespace HexFit
{
    public class Index
    {
        public int x;
        public int y;
    }

    public class BoardData
    {
        public Index[] indices;
    }

    public class ShapeData
    {
        public int type;
        public Index[] indices;
    }

    /// <summary>
    /// Where the shape of this type goes: maxIndex is the cell its maxHex covers.
    /// </summary>
    public class Solution
    {
        public int type;
        public Index maxIndex;
    }

    /// <summary>
    /// One level file of Resources/Levels; indices are axial hex coordinates (x is q, y is r).
    /// </summary>
    public class LevelData
    {
        public BoardData[] boards;
        public ShapeData[] shapes;
        public Solution[] solutions;

        /// <summary>
        /// Null when there is no such level file.
        /// </summary>
        public static LevelData LoadLevel(int level)
        {
            TextAsset asset = Resources.Load<TextAsset>("Levels/" + level);
            if (asset == null)
            {
                return null;
            }
            return JsonUtility.FromJson<LevelData>(asset.text);
        }
    }
}
