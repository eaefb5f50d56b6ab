/*
 * Fetches a cross-promotion config from the server, caches it as ad/config.json under
 * persistentDataPath, and shows a popup for the first promoted app not yet installed. Request
 * sends the cached version; a newer server version overwrites the file, and either way ParseConfig
 * reloads it, sorts the ads and calls DownloadAd. DownloadAd picks an ad through FindAdvertisement
 * and caches its image as its MD5 name plus .jpg under ad/image/, reporting 0 or -1 through the
 * callback Request stored. ShowAd and OpenAppStore then act on the ad held in the shared
 * advertisement field.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class CrossPromotion
{
	public delegate void RequestAdDelegate(int errorCode);
	
	static string ConfigPath = "ad/";
	static string ImagePath = "ad/image/";

	int version;
	/// <summary>
	/// Set by Request and replaced by each later call; the constructor's parse runs before any
	/// callback is set, so it reports nothing.
	/// </summary>
	RequestAdDelegate reqAdDelegate;
	
	List<Advertisement> ads = new List<Advertisement>();
	
	private class Advertisement
	{
		public string iOSURLScheme;
		public string iOSAppID;
		public string androidPackageName;
		public int priority;
		public string imageURL;
		public string imageMD5;
	}
	private CrossPromotion()
	{
		ParseConfig (Application.persistentDataPath + "/" + ConfigPath + "config.json");
	}
	
	private static CrossPromotion _instance;
	public static CrossPromotion instance {
		get {
			if (_instance == null)
			{
				_instance = new CrossPromotion();
			}
			return _instance;
		}
	}
	
	void ParseConfig(string jsonPath)
	{
		try {
		if (File.Exists(jsonPath))
		{
			string jsonData = File.ReadAllText(jsonPath);
			Dictionary<string, object> data = MiniJSON.Json.Deserialize(jsonData) as Dictionary<string, object>;
			
			// MiniJSON returns whole numbers as long, so they are unboxed as long before narrowing
			// to int; a missing key or a wrong type throws and lands in the catch.
			version = (int)(long)data["version"];
			ads.Clear();
			List<object> arrayAds = data["ads"] as List<object>;
			foreach (var adObj in arrayAds)
			{
				Dictionary<string, object> adDic = adObj as Dictionary<string, object>;
				Advertisement newAd = new Advertisement();
				newAd.iOSURLScheme = (string)adDic["ios_url_schemes"];
				newAd.iOSAppID = (string)adDic["ios_app_id"];
				newAd.androidPackageName = (string)adDic["android_package"];
				newAd.priority = (int)(long)adDic["priority"];
				newAd.imageURL = (string)adDic["image"];
				newAd.imageMD5 = (string)adDic["imageMD5"];
				
				ads.Add(newAd);
			}
			// Ascending by priority, so the lowest number is tried first: priorities 3, 1, 2
			// become 1, 2, 3.
			ads.Sort((Advertisement a1, Advertisement a2) => {
				return a1.priority.CompareTo(a2.priority);
			});
			DownloadAd();
		}
		else
		{
			version = 0; // 默认的就用0开始吧
		}
		}
		catch (System.Exception ex)
		{
			// Resetting to 0 means the next Request treats any positive server version as newer
			// and rewrites the file.
			version = 0;
			Debug.Log(ex.Message);
			if (reqAdDelegate != null)
				reqAdDelegate(-1);
		}
	}
	
	public void Request(RequestAdDelegate callback = null)
	{
		Debug.Log("request promotion.");
		
		reqAdDelegate = callback;
		Dictionary<string, System.Object> param = new Dictionary<string, System.Object>();
		param.Add("version", version);
		param.Add("appstore", HexFit.GameConsts.APPSTORE);
		param.Add("language", Application.systemLanguage.ToString());
		param.Add("resolution_width", Screen.currentResolution.width);
		param.Add("resolution_height", Screen.currentResolution.height);
		HttpClient.instance.Request("api/ad/request", param, (int errorCode, Dictionary<string, System.Object> data) =>
		{
			if (errorCode == 0) // success
			{
				int latest = (int)(long)data["version"];
				// Only a strictly higher version replaces the cached file; otherwise the cached
				// config is parsed again, so the ad choice and image check are redone.
				if (latest > version)
				{
					string json = (string)data["json"];
					string filePath = Application.persistentDataPath + "/" + ConfigPath;
					if (!Directory.Exists(filePath))
					{
						Directory.CreateDirectory(filePath);
					}
					string configPath = filePath + "config.json";
					File.WriteAllText(configPath, json);
					ParseConfig(configPath);
				}
				else
				{
					ParseConfig(Application.persistentDataPath + "/" + ConfigPath + "config.json");
				}
			}
			else
			{
				if (reqAdDelegate != null)
					reqAdDelegate(-1);
			}
		});
	}
	void DownloadAd()
	{
		FindAdvertisement();
		if (advertisement == null)
		{
			Debug.Log("no suitable ad.");
			return;
		}
		
		if (advertisement != null)
		{
			// The image is named by its MD5, so an existing file with that name counts as already
			// downloaded and reports 0 without a network call.
			string filePath = Application.persistentDataPath + "/" + ImagePath + advertisement.imageMD5 + ".jpg";
			if (!File.Exists(filePath))
			{
				HttpClient.instance.DownloadFile(advertisement.imageURL, ImagePath, advertisement.imageMD5 + ".jpg",
					(int errorCode, string path) =>
				{
					if (errorCode == 0)
					{
						Debug.Log("download file successfully. " + path);
						if (reqAdDelegate != null)
							reqAdDelegate(0);
					}
					else
					{
						if (reqAdDelegate != null)
							reqAdDelegate(-1);
					}
				});
			}
			else
			{
				Debug.Log("file eixts");
				if (reqAdDelegate != null)
					reqAdDelegate(0);
			}
		}
	}
	
	Advertisement advertisement;
	/// <summary>
	/// Leaves advertisement on the first ad, in priority order, whose app NativeBridge reports as
	/// not installed, or null when every listed app is installed or the list is empty.
	/// </summary>
	private void FindAdvertisement()
	{
		advertisement = null;
		foreach (var ad in ads)
		{
			string pkgName = string.Empty;
			if (Application.platform == RuntimePlatform.Android)
			{
				pkgName = ad.androidPackageName;
			}
			else if (Application.platform == RuntimePlatform.IPhonePlayer)
			{
				pkgName = ad.iOSURLScheme;
			}
			Debug.Log(pkgName + " install :" + NativeBridge.instance.CheckAppInstalled(pkgName));
			if (!NativeBridge.instance.CheckAppInstalled(pkgName))
			{
				advertisement = ad;
				break;
			}
		}
	}

	public void ShowAd()
	{
		// IsAdShowable re-runs the selection, so the choice reflects apps installed since the last
		// Request, and it also requires the image on disk.
		if (!IsAdShowable())
		{
			Debug.Log("no crosspromotion");
			return;
		}
		
		var crossPromotion = Resources.Load("CrossPromotion", typeof(GameObject));
		if (crossPromotion == null) {
			Debug.Log("No CrossPromotion found in Resources folder.");
			return;
		}
		CrossPromotionController cpc = (UnityEngine.GameObject.Instantiate(crossPromotion) as GameObject).GetComponent<CrossPromotionController>();
		
		if (advertisement == null)
		{
			DownloadAd();
			return;
		}
		string filePath = Application.persistentDataPath + "/" + ImagePath + advertisement.imageMD5 + ".jpg";
		cpc.SetImage(filePath);
		
    }
	public bool IsAdShowable()
	{
		FindAdvertisement();
		if (advertisement == null)
		{
			return false;
		}
		
		string filePath = Application.persistentDataPath + "/" + ImagePath + advertisement.imageMD5 + ".jpg";
		if (!File.Exists(filePath))
		{
			return false;
		}
		
		
		return true;
	}
	public void OpenAppStore()
	{
		if (advertisement == null)
			return;
		
		// On iOS the store is opened by app ID; every other platform passes the Android package
		// name.
		NativeBridge.instance.OpenAppInStore(Application.platform == RuntimePlatform.IPhonePlayer ? advertisement.iOSAppID : advertisement.androidPackageName);
	}
}
