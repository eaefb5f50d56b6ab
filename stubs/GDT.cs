// Stand-in for the GDT ad SDK's C# side (GDT.Api.InterstitialAd): an ad service is not rebuilt; this one loads and shows at once.
using System;
using UnityEngine;

namespace GDT.Api
{
    public class AdErrorEventArgs : EventArgs
    {
        public string Message;
    }

    /// <summary>Its events fire on a later frame, never inside LoadAd or Show.</summary>
    public class InterstitialAd
    {
        readonly string posId;
        bool loaded;

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdErrorEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdClosed;

        public InterstitialAd(string appId, string posId)
        {
            this.posId = posId;
        }

        public void LoadAd()
        {
            UnityMainThreadDispatcher.Instance().Enqueue(() =>
            {
                loaded = true;
                Debug.Log("GDT ad loaded: " + posId);
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() => loaded;

        public void Show()
        {
            if (!loaded)
                return;
            loaded = false;
            Debug.Log("GDT ad shown: " + posId);
            UnityMainThreadDispatcher.Instance().Enqueue(() => OnAdClosed?.Invoke(this, EventArgs.Empty));
        }
    }
}
