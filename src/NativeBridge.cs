using System;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.UI;

// AOT workaround to fix crash on some iOS deviced:
// ExecutionEngineException: Attempting to call method 'NativeBridge/AuthenticateDelegate::Invoke' for which no ahead of time (AOT) code was generated."
public sealed class MonoPInvokeCallbackAttribute : System.Attribute
{
    public MonoPInvokeCallbackAttribute(System.Type type){}
}

/// Mono <=> iOS/Android communication script.
/// Send native functions like leaderboards, achiements, ratings, etc.

public class NativeBridge
{
	public delegate void AuthenticateDelegate (bool success);
	public delegate void AlertDelegate (int index);
	
	#if UNITY_IOS
	const string dll = "__Internal";
	#else
	const string dll = "nativebridge";
	#endif
	
	[DllImport(dll)]
	private static extern void _AuthenticatePlayer(AuthenticateDelegate callback);
	
	 [DllImport(dll)]
	private static extern void _ShowLeaderboard(string leaderboardID);
	
	[DllImport(dll)]
    private static extern void _SubmitScore (int score, string leaderboardID);
	
	[DllImport(dll)]
	private static extern void _RateApp(string appID);
	
	[DllImport(dll)]
	private static extern void _MoreGames(string url);
	
	[DllImport(dll)]
	private static extern void _ShareImageAndText(string imagePath, string text);
	
	[DllImport(dll)]
	private static extern void _ExitApp();
	
	[DllImport(dll)]
	private static extern void _ShowAlert(string title, string message, string[] buttons, int size, AlertDelegate callback);
	
	[DllImport(dll)]
	private static extern Boolean _CheckAppInstalled(string unit);
	
	[DllImport(dll)]
	private static extern Boolean _OpenAppInStore(string unit);
	
	private static AuthenticateDelegate _authDelegate;
	private static AlertDelegate _alertDelegate;
	private static NativeBridge _instance;
		
	protected NativeBridge ()
	{
		#if UNITY_ANDROID
		using(AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			AndroidJavaObject activity = unity.GetStatic<AndroidJavaObject>("currentActivity");
			using(AndroidJavaClass java = new AndroidJavaClass("com.dotspot.nativebridge.NativeBridge"))
			{
				if(java != null)
				{
					var obj = java.CallStatic<AndroidJavaObject>("instance");
					obj.Call("setContext", activity);
				}
			}
		}
		#endif
	}
	
	public static NativeBridge instance {
		get {
			if (_instance == null)
				_instance = new NativeBridge();
			return _instance;
		}
	}
	
	public void AuthenticatePlayer(AuthenticateDelegate callback)
	{
		#if UNITY_IOS || UNITY_ANDROID
		_authDelegate = callback;
		_AuthenticatePlayer(AuthenticateFinish);
		#endif
	}
	
	[MonoPInvokeCallback(typeof(AuthenticateDelegate))]
	static void AuthenticateFinish(bool success)
	{
	   _authDelegate.Invoke (success);
	}
	
	public void ShowLeaderboard(string leaderboardID)
	{
		#if UNITY_IOS || UNITY_ANDROID
		_ShowLeaderboard(leaderboardID);
		#endif
	}
	
	public void SubmitScore(int score, string leaderboardID)
	{
		#if UNITY_IOS || UNITY_ANDROID
		_SubmitScore(score, leaderboardID);
		#endif
	}
	
	public void RateApp(string appID) 
	{
		Debug.Log("Rate app " + appID);
		#if UNITY_IOS || UNITY_ANDROID
		_RateApp(appID);
		#endif
	}
	
	public void MoreGames(string url)
	{
		#if UNITY_IOS || UNITY_ANDROID
		_MoreGames(url);
		#endif
	}
	
	public void ShareImageAndText(string imagePath, string text)
	{
		#if UNITY_IOS || UNITY_ANDROID
		_ShareImageAndText(imagePath, text);
		#endif
	}
	
	public void ExitApp()
	{
		#if UNITY_IOS || UNITY_ANDROID
		_ExitApp();
		#endif
	}
	
	public void ShowAlert(string title, string message, string[] buttons, AlertDelegate callback = null)
	{
		#if UNITY_IOS || UNITY_ANDROID
		_alertDelegate = callback;
		_ShowAlert(title, message, buttons, buttons.Length, AlertCallback);
		#endif
	}
	
	[MonoPInvokeCallback(typeof(AlertDelegate))]
	static void AlertCallback(int index)
	{
		if(_alertDelegate != null)
		    _alertDelegate.Invoke (index);
		
	}
	
	public Boolean CheckAppInstalled(string unit)
	{
		#if UNITY_IOS || UNITY_ANDROID
		return _CheckAppInstalled(unit);
		#endif
		return false;
	}
	
	public void OpenAppInStore(string unit)
	{
		#if UNITY_IOS || UNITY_ANDROID
		_OpenAppInStore(unit);
		#endif
	}
	
}
