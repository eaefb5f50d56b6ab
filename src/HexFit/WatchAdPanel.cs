/*
 * Gives TIPS_PER_AD free tips for watching an ad. A click first checks the daily free-tip cap,
 * then shows an ad that is already loaded or requests one and shows it once it loads. When the ad
 * finishes, the callback grants the tips, requests the next ad, raises UpdateTipsEvent and plays
 * the buy sound.
 */
using System;
using UnityEngine;

namespace HexFit
{
    /// <summary>
    /// Offers free tips for watching an ad, under the same daily cap as the shop.
    /// </summary>
    public class WatchAdPanel : MonoBehaviour
    {
        // Raised once the tips have been given.
        public event Action UpdateTipsEvent;

        public void OnWatchAdClicked()
        {
            SoundManager.instance.PlayEffect(SoundManager.SoundType.Button);
            if (!GameManager.instance.IsFreeTipsAvailable(GameConsts.TIPS_PER_AD))
            {
                Toast.instance.Show(Lang.instance.q("You have got all the free tips today. Please try again tomorrow."));
                return;
            }
            if (Advertisement.instance.isAdPlayable())
            {
                ShowAd();
            }
            else
            {
                Advertisement.instance.RequestAd((errorCode) =>
                {
                    // An error code of 0 means the requested ad loaded; any other code shows the
                    // no-ad message.
                    if (errorCode == 0)
                    {
                        ShowAd();
                    }
                    else
                    {
                        Toast.instance.Show(Lang.instance.q("There is no ad to watch. Please check your network."));
                    }
                });
            }
        }

        void ShowAd()
        {
            Advertisement.instance.ShowAd(() =>
            {
                GameManager.instance.GetFreeTips(GameConsts.TIPS_PER_AD);
                // Requests the next ad at once, so a later click can show it without waiting for a
                // request.
                Advertisement.instance.RequestAd(null);
                if (UpdateTipsEvent != null)
                {
                    UpdateTipsEvent();
                }
                SoundManager.instance.PlayEffect(SoundManager.SoundType.Buy);
            });
        }

        public void OnCloseClicked()
        {
            SoundManager.instance.PlayEffect(SoundManager.SoundType.Button);
            gameObject.SetActive(false);
        }
    }
}
