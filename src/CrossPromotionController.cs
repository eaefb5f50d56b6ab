using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class CrossPromotionController : MonoBehaviour {

	public Image promotionImage;

	public void SetImage(string imagePath)
	{
		// A missing or undecodable file is only logged, leaving the current sprite in place.
		try
		{
			byte[] bytes = File.ReadAllBytes(imagePath);
			// LoadImage resizes this texture to the decoded image, so the 4x4 size does not
			// matter.
			Texture2D texture = new Texture2D(4, 4, TextureFormat.RGBA32, false);
			texture.LoadImage(bytes);
			Sprite spr = Sprite.Create(texture, new Rect(0,0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			promotionImage.sprite = spr;
		}
		catch (System.Exception ex)
		{
			Debug.Log(ex);
		}
	}
	
	public void OnCloseButtonClicked()
	{
		Destroy(gameObject);
		
	}
	public void OnImageClicked()
	{
		OnCloseButtonClicked();
		NativeBridge.instance.OpenAppInStore("com.welvefen.swapcolor");
	}
}
