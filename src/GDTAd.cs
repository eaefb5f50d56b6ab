/*
 * Wraps interstitial ads for Unity in two ways: a managed InterstitialAd object kept per placement
 * id, and a native plugin imported from "gdt". For the managed way, CreateInterstitial must run
 * first for a posId; it stores the ad and links its loaded, failed and closed events to callbacks
 * that LoadInterstitial and ShowInterstitial later register under the same posId. For the native
 * way, RequestInterstitial and ShowInterstital each store one caller delegate on the singleton and
 * pass a static callback to native code, which queues that delegate on the main-thread dispatcher.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using GDT.Api;

public class GDTAd
{	
	private const string dll = "gdt";
	private const string APPID = "YOUR_GDT_APP_ID";
	public const string PosId = "YOUR_GDT_POS_ID";
	public const string RewardPosId = "YOUR_GDT_REWARD_POS_ID";

	private static GDTAd _instance;

	public delegate void LoadAd(int errorCode);
	public delegate void CloseAd();
	public delegate void RequestAdDelegate(int errorCode);
	public delegate void AdCloseDelegate();
	private RequestAdDelegate reqAdDelegate;
	private AdCloseDelegate adCloseDelegate;
	
	[DllImport(dll, EntryPoint="_SetSDKParameters")]
	private static extern void _SetSDKParameters(string appID, string posID);
	
	[DllImport(dll, EntryPoint = "_RequestInterstitial")]
	private static extern void _RequestInterstitial(RequestAdDelegate callback);
	
	[DllImport(dll, EntryPoint = "_ShowInterstital")]
	private static extern void _ShowInterstital(AdCloseDelegate callback);
	
	[DllImport(dll, EntryPoint="_IsInterstialShowable")]
	private static extern bool _IsInterstialShowable();

	/// <summary>
	/// All three maps are keyed by posId, so each placement holds one ad, one load callback and one
	/// close callback.
	/// </summary>
	private Dictionary<string, InterstitialAd> _interstitials = new Dictionary<string, InterstitialAd>();
	private Dictionary<string, LoadAd> _interstitialLoadEvents = new Dictionary<string, LoadAd>();
	private Dictionary<string, CloseAd> _interstitialCloseEvents = new Dictionary<string, CloseAd>();

	protected GDTAd()
	{
		
	}

	public static GDTAd Instance
	{
		// The instance is made on first access and the same one is returned after that.
		get { return _instance ?? (_instance = new GDTAd()); }
	}

	public void CreateInterstitial(string posId)
	{
		Debug.Log("create interstitial " + posId);
		var interstitialAd = new InterstitialAd(APPID, posId);

		interstitialAd.OnAdLoaded += (sender, args) =>
		{
			Debug.Log("Load gdt successfully");
			LoadAd onLoaded;
			// The callback is looked up when the event fires, so one registered just after
			// LoadAd() is called is still found; 0 means success.
			if (_interstitialLoadEvents.TryGetValue(posId, out onLoaded))
			{
				onLoaded(0);
			}
		};
		interstitialAd.OnAdFailedToLoad += (sender, args) =>
		{
			Debug.Log("Load gdt failed " + args.Message);
			LoadAd onLoaded;
			if (_interstitialLoadEvents.TryGetValue(posId, out onLoaded))
			{
				// Failure is reported as -1, and args.Message is only logged.
				onLoaded(-1);
			}
		};
		interstitialAd.OnAdClosed += (sender, args) =>
		{
			Debug.Log("gdt closed");
			CloseAd onClosed;
			if (_interstitialCloseEvents.TryGetValue(posId, out onClosed))
			{
				onClosed();
			}
		};
		// Dictionary.Add throws if CreateInterstitial already ran for this posId.
		_interstitials.Add(posId, interstitialAd);
	}
	public void LoadInterstitial(string posId, LoadAd onLoaded)
	{
		Debug.Log("GDT LoadInterstitial");
		InterstitialAd interstitialAd;
		// For a posId that was never created, nothing loads and onLoaded is never called.
		if (_interstitials.TryGetValue(posId, out interstitialAd))
		{
			interstitialAd.LoadAd();
			// A null onLoaded keeps any callback already stored for this posId.
			if (onLoaded != null) _interstitialLoadEvents[posId] = onLoaded;
		}
	}

	public void ShowInterstitial(string posId, CloseAd onClosed)
	{
		Debug.Log("GDT ShowInterstitial");
		InterstitialAd interstitialAd;
		if (_interstitials.TryGetValue(posId, out interstitialAd))
		{
			interstitialAd.Show();
			if (onClosed != null) _interstitialCloseEvents[posId] = onClosed;
		}
	}

	public bool IsInterstitalLoaded(string posId)
	{
		InterstitialAd interstitialAd;
		if (_interstitials.TryGetValue(posId, out interstitialAd))
		{
			return interstitialAd.IsLoaded();
		}
		// Returns false for a posId that was never created.
		return false;
	}
	
	public void SetSDKParameters(string appID, string posID)
	{
		_SetSDKParameters(appID, posID);
	}

	public void RequestInterstitial(RequestAdDelegate callback = null)
	{
		// Each call replaces the stored delegate, so only the most recent caller gets a result.
		reqAdDelegate = callback;
		_RequestInterstitial(RequestAdFinish);
	}
	
	/// <summary>
	/// Native code can only call back into static methods marked this way, so the callback reaches
	/// the stored delegate through Instance. The delegate is read when native code calls, and the
	/// queued action runs it on the main thread.
	/// </summary>
	[MonoPInvokeCallback(typeof(RequestAdDelegate))]
	static void RequestAdFinish(int errorCode)
	{
		RequestAdDelegate callback = Instance.reqAdDelegate;
		if(callback != null) 
			UnityMainThreadDispatcher.Instance().Enqueue(() => 
				callback(errorCode));
	}

	public void ShowInterstital(AdCloseDelegate callback = null)
	{
		adCloseDelegate = callback;
		_ShowInterstital(AdCloseCallback);
	}
	
	[MonoPInvokeCallback(typeof(AdCloseDelegate))]
	static void AdCloseCallback()
	{
		// Works like RequestAdFinish, using the close delegate stored by ShowInterstital.
		AdCloseDelegate callback = Instance.adCloseDelegate;
		if(callback != null) 
			UnityMainThreadDispatcher.Instance().Enqueue(() => 
				callback());
	}
	
	public bool IsInterstialShowable()
	{
		return _IsInterstialShowable();
	}
}
