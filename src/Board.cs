using UnityEngine;

/// <summary>
/// Holds a cell texture only; all callbacks are empty.
/// </summary>
public class Board : MonoBehaviour {
	public Texture2D cellTexture;

	void OnEnable () {
	}

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	void OnDrawGizmos()
	{
	}
}
