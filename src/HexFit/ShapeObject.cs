using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace HexFit
{
    /// <summary>
    /// A shape: its root object and its cells in the order they were added.
    /// </summary>
    public class ShapeObject : IEnumerable<HexObject>
    {
        // The height of one cell, by which a dragged shape's lowest cell stays above the finger.
        const float liftHeight = 0.665f;

        public GameObject shapeObj;
        public int type;
        // The highest row's rightmost cell, which a solution's maxIndex refers to.
        public HexObject maxHex;

        List<HexObject> hexes = new List<HexObject>();

        public ShapeObject(GameObject obj, int type)
        {
            shapeObj = obj;
            this.type = type;
        }

        public void AddHex(HexObject ho)
        {
            hexes.Add(ho);
            if (maxHex == null || ho.hex.r > maxHex.hex.r || (ho.hex.r == maxHex.hex.r && ho.hex.q > maxHex.hex.q))
            {
                maxHex = ho;
            }
        }

        public IEnumerator<HexObject> GetEnumerator()
        {
            return hexes.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public Vector3 GetCenter()
        {
            Vector3 sum = Vector3.zero;
            foreach (HexObject ho in hexes)
            {
                sum += ho.shapeHexObj.transform.position;
            }
            return sum / hexes.Count;
        }

        /// <summary>
        /// How far above the finger the root goes, so that the whole shape shows above it.
        /// </summary>
        public float GetHandleOffset()
        {
            float lowest = float.MaxValue;
            foreach (HexObject ho in hexes)
            {
                lowest = Mathf.Min(lowest, ho.shapeHexObj.transform.position.y);
            }
            return shapeObj.transform.position.y - lowest + liftHeight;
        }

        /// <summary>
        /// A copy beside the original, with its cells in the same order and on the same hexes.
        /// </summary>
        public ShapeObject Clone()
        {
            GameObject obj = GameObject.Instantiate(shapeObj);
            obj.transform.SetParent(shapeObj.transform.parent);

            ShapeObject clone = new ShapeObject(obj, type);
            for (int i = 0; i < hexes.Count; i++)
            {
                HexObject ho = new HexObject(obj.transform.GetChild(i).gameObject);
                ho.SetHex(hexes[i].hex);
                clone.AddHex(ho);
            }
            return clone;
        }
    }
}
