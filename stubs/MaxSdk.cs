// Stand-in for the ad mediation SDK (MaxSdk): a plain replacement that serves no real ads. A
// non-empty ad unit id loads, an empty one fails; showing a loaded ad displays it, rewards it
// (rewarded, unless the user closes it first) and hides it, after which it must be loaded again.
using System;
using System.Collections.Generic;

public class MaxSdkBase
{
    public class AdInfo { }
    public class ErrorInfo { }
    public class Reward { }
    public class SdkConfiguration { }
}

public static class MaxSdkCallbacks
{
    public static event Action<MaxSdkBase.SdkConfiguration> OnSdkInitializedEvent;

    public class AdEvents
    {
        public event Action<string, MaxSdkBase.AdInfo> OnAdLoadedEvent;
        public event Action<string, MaxSdkBase.ErrorInfo> OnAdLoadFailedEvent;
        public event Action<string, MaxSdkBase.AdInfo> OnAdDisplayedEvent;
        public event Action<string, MaxSdkBase.AdInfo> OnAdClickedEvent;
        public event Action<string, MaxSdkBase.AdInfo> OnAdHiddenEvent;
        public event Action<string, MaxSdkBase.ErrorInfo, MaxSdkBase.AdInfo> OnAdDisplayFailedEvent;
        public event Action<string, MaxSdkBase.Reward, MaxSdkBase.AdInfo> OnAdReceivedRewardEvent;

        internal readonly HashSet<string> loaded = new HashSet<string>();
        // Stand-in only: the user closes each ad shown before its reward.
        public bool ClosedBeforeReward;

        internal void Load(string adUnitId)
        {
            if (string.IsNullOrEmpty(adUnitId))
            {
                OnAdLoadFailedEvent?.Invoke(adUnitId, new MaxSdkBase.ErrorInfo());
                return;
            }
            loaded.Add(adUnitId);
            OnAdLoadedEvent?.Invoke(adUnitId, new MaxSdkBase.AdInfo());
        }

        internal void Show(string adUnitId, bool rewarded)
        {
            if (!loaded.Remove(adUnitId))
                return;
            OnAdDisplayedEvent?.Invoke(adUnitId, new MaxSdkBase.AdInfo());
            if (rewarded && !ClosedBeforeReward)
                OnAdReceivedRewardEvent?.Invoke(adUnitId, new MaxSdkBase.Reward(), new MaxSdkBase.AdInfo());
            OnAdHiddenEvent?.Invoke(adUnitId, new MaxSdkBase.AdInfo());
        }
    }

    public static readonly AdEvents Interstitial = new AdEvents();
    public static readonly AdEvents Rewarded = new AdEvents();

    internal static void Initialized()
    {
        OnSdkInitializedEvent?.Invoke(new MaxSdkBase.SdkConfiguration());
    }
}

public class MaxSdk : MaxSdkBase
{
    public static void SetSdkKey(string sdkKey) { }
    public static void InitializeSdk() { MaxSdkCallbacks.Initialized(); }

    public static void LoadInterstitial(string adUnitId) { MaxSdkCallbacks.Interstitial.Load(adUnitId); }
    public static bool IsInterstitialReady(string adUnitId) { return adUnitId != null && MaxSdkCallbacks.Interstitial.loaded.Contains(adUnitId); }
    public static void ShowInterstitial(string adUnitId) { MaxSdkCallbacks.Interstitial.Show(adUnitId, false); }

    public static void LoadRewardedAd(string adUnitId) { MaxSdkCallbacks.Rewarded.Load(adUnitId); }
    public static bool IsRewardedAdReady(string adUnitId) { return adUnitId != null && MaxSdkCallbacks.Rewarded.loaded.Contains(adUnitId); }
    public static void ShowRewardedAd(string adUnitId) { MaxSdkCallbacks.Rewarded.Show(adUnitId, true); }
}
