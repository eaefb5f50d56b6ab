/*
 * Store screen for buying tips, removing ads or earning free tips by watching an ad. Start fills
 * in the labels, adds store prices and titles when the purchaser is initialized, and subscribes
 * PurchaseResult to purchase events. Each buy button shows a loading panel that stays up until
 * PurchaseResult reports the outcome and refreshes the tip count. The ad path grants
 * GameConsts.TIPS_PER_AD tips in the ShowAd callback, requesting an ad first when none is ready.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


namespace HexFit
{
	public class PurchaseController : MonoBehaviour
	{
		public Text tipsText;
		public Text removeAdPriceText;
		public Text tips10PriceText;
		public Text tips50PriceText;
		public Text tips80PriceText;
		public Text removeAdTitleText;
		public Text tips10TitleText;
		public Text tips50TitleText;
		public Text tips80TitleText;
		public Text watchAdText;
		public Text watchAdPriceText;
		public Text restorePurchaseText;
		public GameObject loadingPanel;
		
		/// <summary>
		/// Lets the screen that opened this panel refresh its own tip display; it is invoked only
		/// after ad tips, not after purchases.
		/// </summary>
		public Action updateTipsDelegate;

		// Use this for initialization
		void Start ()
		{
			tipsText.text = GameManager.instance.tip.ToString ();

			watchAdText.text = string.Format(Lang.instance.q ("Watch Ad for {0} tips"), GameConsts.TIPS_PER_AD);

			restorePurchaseText.text = Lang.instance.q ("Restore Purchase");

			watchAdPriceText.text = Lang.instance.q ("Free");
			// Without an initialized purchaser, the price and title labels keep the text they
			// already have.
			if (Purchaser.instance.IsInitialized ()) {
				removeAdPriceText.text = Purchaser.instance.GetProductPrice (Purchaser.kProductIDRemoveAd);
				tips10PriceText.text = Purchaser.instance.GetProductPrice (Purchaser.kProductID10Tips);
				tips50PriceText.text = Purchaser.instance.GetProductPrice (Purchaser.kProductID50Tips);
				tips80PriceText.text = Purchaser.instance.GetProductPrice (Purchaser.kProductID80Tips);

				removeAdTitleText.text = Purchaser.instance.GetProductTitle (Purchaser.kProductIDRemoveAd);
				tips10TitleText.text = Purchaser.instance.GetProductTitle (Purchaser.kProductID10Tips);
				tips50TitleText.text = Purchaser.instance.GetProductTitle (Purchaser.kProductID50Tips);
				tips80TitleText.text = Purchaser.instance.GetProductTitle (Purchaser.kProductID80Tips);
			}
			// Removed in OnDestroy so the store does not call back into a destroyed panel.
			Purchaser.instance.purchaseEvent += PurchaseResult;
			loadingPanel.SetActive (false);
			// The restore button is always hidden here, so RestorePurchase is reachable only if
			// something shows it again.
			transform.Find ("Panel/Panel/ItemPanel/RestoreButton").gameObject.SetActive (false);
		}

		void OnDestroy(){
			Purchaser.instance.purchaseEvent -= PurchaseResult;
		}

		public void OnCloseClicked(){
			SoundManager.instance.PlayEffect (SoundManager.SoundType.Button);
			Destroy (gameObject);
		}

		public void Buy10Tips ()
		{
			SoundManager.instance.PlayEffect (SoundManager.SoundType.Button);
			// Tip packs are refused once the count reaches MAX_TIP_COUNT; ad removal and restore
			// skip this check.
			if (CheckMaxTips ()) {
				return;
			}
			// Blocks further input until PurchaseResult hides it.
			loadingPanel.SetActive (true);
			Purchaser.instance.Buy10Tips ();
		}

		public void Buy50Tips ()
		{
			SoundManager.instance.PlayEffect (SoundManager.SoundType.Button);
			if (CheckMaxTips ()) {
				return;
			}
			loadingPanel.SetActive (true);
			Purchaser.instance.Buy50Tips ();
		}

		public void Buy80Tips ()
		{
			SoundManager.instance.PlayEffect (SoundManager.SoundType.Button);
			if (CheckMaxTips ()) {
				return;
			}
			loadingPanel.SetActive (true);
			Purchaser.instance.Buy80Tips ();
		}

		public void RemoveAd ()
		{
			SoundManager.instance.PlayEffect (SoundManager.SoundType.Button);
			loadingPanel.SetActive (true);
			Purchaser.instance.RemoveAd ();
		}

		public void RestorePurchase(){
			SoundManager.instance.PlayEffect (SoundManager.SoundType.Button);
			loadingPanel.SetActive (true);
			Purchaser.instance.RestorePurchases ();
		}

		void PurchaseResult (bool succeed, string productId)
		{
			// Refreshed on failure too, so the label always matches GameManager.
			tipsText.text = GameManager.instance.tip.ToString ();
			loadingPanel.SetActive (false);
			if (!succeed) {
				Toast.instance.Show (Lang.instance.q ("Purchase failed. Please try again later."));
			} else {
				SoundManager.instance.PlayEffect (SoundManager.SoundType.Buy);
			}
		}

		public void WatchAdForTips ()
		{
			// Checks the free-tip allowance before any ad is shown or requested.
			if (!GameManager.instance.IsFreeTipsAvailable (GameConsts.TIPS_PER_AD)) {
				Toast.instance.Show (Lang.instance.q ("You have got all the free tips today. Please try again tomorrow."));
				return;
			}
			if (Advertisement.instance.isAdPlayable ()) {
				Debug.Log ("ad playable");
				Advertisement.instance.ShowAd (() => {
					GameManager.instance.GetFreeTips (GameConsts.TIPS_PER_AD);
					tipsText.text = GameManager.instance.tip.ToString ();
					// Requests the next ad right away so a later tap can show it without waiting.
					Advertisement.instance.RequestAd (null);
					if (updateTipsDelegate != null) {
						updateTipsDelegate ();
					}
					SoundManager.instance.PlayEffect (SoundManager.SoundType.Buy);
				});
			} else {
				Debug.Log ("ad not playable");
				Advertisement.instance.RequestAd ((errorCode) => {
					Debug.Log ("request ad error code:" + errorCode);
					// Only code 0 leads to showing the ad; any other code shows a network toast
					// and grants nothing.
					if (errorCode == 0) { //0: no error
						Advertisement.instance.ShowAd (() => {
							GameManager.instance.GetFreeTips (GameConsts.TIPS_PER_AD);
							tipsText.text = GameManager.instance.tip.ToString ();
							Advertisement.instance.RequestAd (null);
							if (updateTipsDelegate != null) {
								updateTipsDelegate ();
							}
							SoundManager.instance.PlayEffect (SoundManager.SoundType.Buy);
						});
					} else {
						Debug.Log ("request ad error");
						Toast.instance.Show (Lang.instance.q ("There is no ad to watch. Please check your network."));
					}
				});
			} 
		}

		/// <summary>
		/// Returns true, after showing a toast, when no more tips may be bought.
		/// </summary>
		bool CheckMaxTips(){
			if (GameManager.instance.tip >= GameConsts.MAX_TIP_COUNT) {
				Toast.instance.Show(Lang.instance.q("You have too many tips. Please use them before buying."));
				return true;
			}
			return false;
		}

	}
}
