using UnityEngine;
using System;

public class Advertisement
{
	
	private System.Action<bool> requestInterstitialDelegate;
	private System.Action closeInterstitialDelegate;
	private bool useAdMob = false;
	private bool useGDT = true;
	
	public Advertisement()
	{
		useGDT = true;
	}
	static Advertisement s_instance = null; 
	/// <summary>
	/// Created on first access and reused for every later call.
	/// </summary>
	public static Advertisement instance
	{
		get
		{
			if (s_instance == null)
			{
				s_instance = new Advertisement();
			}
			return s_instance;
		}
	}

  #region Unity Callback

  #endregion
  
  #region 

		
  /// <summary>
  /// Always reports no ad; RequestAd and ShowAd below never invoke their callbacks.
  /// </summary>
  public bool isAdPlayable() {
		return false;
  }
  public void RequestAd(Action<int> requestAdDelegate = null)
  {
  }
  public void ShowAd(Action closeAdDelegate = null)
  {
  }

  #endregion

}
