using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A message on the canvas for about two seconds; a newer one replaces it.
/// </summary>
public class Toast : MonoBehaviour
{
	private static Toast s_instance;
	public static Toast instance
	{
		get
		{
			if (!s_instance)
			{
				GameObject go = new GameObject("Toast", typeof(RectTransform), typeof(Text));
				Canvas canvas = FindObjectOfType(typeof(Canvas)) as Canvas;
				if (canvas != null)
				{
					go.transform.SetParent(canvas.transform, false);
				}
				s_instance = go.AddComponent<Toast>();
			}
			return s_instance;
		}
	}

	float hideTime;

	public void Show(string message)
	{
		GetComponent<Text>().text = message;
		hideTime = Time.time + 2f;
		gameObject.SetActive(true);
	}

	void Update()
	{
		if (Time.time >= hideTime)
		{
			gameObject.SetActive(false);
		}
	}
}
