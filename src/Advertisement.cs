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
		GDTAd.Instance.CreateInterstitial(GDTAd.RewardPosId);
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
  /// Ads come from GDTAd's reward placement. RequestAd reports 0 once an ad is loaded and ShowAd
  /// calls back when it closes; each call replaces the callback of the one before.
  /// </summary>
  public bool isAdPlayable() {
		return GDTAd.Instance.IsInterstitalLoaded(GDTAd.RewardPosId);
  }
  public void RequestAd(Action<int> requestAdDelegate = null)
  {
		GDTAd.Instance.LoadInterstitial(GDTAd.RewardPosId, (errorCode) => {
			if (requestAdDelegate != null) requestAdDelegate(errorCode);
		});
  }
  public void ShowAd(Action closeAdDelegate = null)
  {
		GDTAd.Instance.ShowInterstitial(GDTAd.RewardPosId, () => {
			if (closeAdDelegate != null) closeAdDelegate();
		});
  }

  #endregion

}
