using UnityEngine;

namespace HexFit
{
    /// <summary>
    /// One cell of a shape: its object and the board hex it stands on.
    /// </summary>
    public class HexObject
    {
        public GameObject shapeHexObj;
        public Hex hex;

        public HexObject(GameObject obj)
        {
            shapeHexObj = obj;
        }

        public void SetHex(Hex h)
        {
            hex = h;
        }
    }
}
