using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class CrossPromotionController : MonoBehaviour {

	public Image promotionImage;

	// Set by SetImage, which only CrossPromotion.ShowAd calls for the app it chose from the config.
	// The popup that GameManager shows on its own promotes the fixed app.
	private Sprite configSprite;
	private bool fromConfig;

	public void SetImage(string imagePath)
	{
		fromConfig = true;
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
			configSprite = spr;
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
		if (fromConfig)
			CrossPromotion.instance.OpenAppStore();
		else
			NativeBridge.instance.OpenAppInStore("com.welvefen.swapcolor");
	}

	// Unity does not free the texture and sprite that SetImage made along with the popup.
	void OnDestroy()
	{
		if (configSprite != null)
		{
			Destroy(configSprite.texture);
			Destroy(configSprite);
		}
	}
}
