/*
 * Sizes the orthographic camera on Awake so the view is cameraWidth units wide; at aspect 0.5,
 * cameraHeight becomes 14.4 and orthographicSize 7.2.
 */
using UnityEngine;

public class CameraFit : MonoBehaviour {

	public float cameraWidth = 7.2f;
	public float cameraHeight;
	
	private void Awake()
	{
		Camera camera = GetComponent<Camera>();

		float screenWidth = Screen.width; 
		float screenHeight = Screen.height;
		
		Debug.Log(string.Format("screen({0}, {1}) ratio {2}", screenWidth, screenHeight, camera.aspect));
		
		cameraHeight = cameraWidth / camera.aspect;
		camera.orthographicSize = cameraHeight * 0.5f;
	}
}
