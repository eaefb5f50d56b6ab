using UnityEngine;

namespace DrabeNex
{
	// those info objects will exist in a list in the Inspector (dont need to be MonoBehaviours as well)
	[System.Serializable]
	public class PoolInfo
	{
		public string poolName; 
		public GameObject prefab;
		public int poolSize;
		public bool fixedSize;
	}
}
