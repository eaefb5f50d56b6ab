/*
 * Unity component that stores only a pool name and a pooled flag for its object.
 */
using UnityEngine;

namespace DrabeNex
{
    public class PoolObject : MonoBehaviour
    {
        public string poolName;
        public bool isPooled;
    }
}
