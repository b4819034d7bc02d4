/*
 * Wraps the MAX ads SDK for one interstitial (IV) and one rewarded (RV) ad unit. InitConfig reads
 * the unit ids and the SDK key from Hot2ConfigTool and starts the SDK; InitAdEvent depends on
 * those ids, since it attaches the load and show callbacks and requests the first loads. ShowIV
 * and ShowRV store the caller's Hot2AdsDATA in a static slot only when an ad is ready, and
 * otherwise call its OnVideo_OverTime at once. SDK callbacks then fire the stored callbacks,
 * report to Hot2AdjustManager, reload the unit and clear the slot, while failed loads are retried
 * after a delay that grows from 2 up to 64 seconds, timed with a DOTween tween.
 */
using DG.Tweening;

namespace Hot2
{
    /// <summary>
    /// Holds the two ad unit ids that InitConfig fills in.
    /// </summary>
    public class Hot2MaxToken
    {
        [UnityEngine.SerializeField]
        public string RVKey;
        [UnityEngine.SerializeField]
        public string IVKey;
    }
    public class Hot2MaxManager : Hot2Singleton<Hot2MaxManager>
    {
        private Hot2MaxToken maxTokenConfig = new Hot2MaxToken();
        /// <summary>
        /// Static slots for the request being shown; Hot2AdsDATA is a struct, so these hold copies
        /// of the caller's value, and ResetData on them leaves the caller's copy untouched.
        /// </summary>
        private static Hot2AdsDATA IV_Data;
        private static Hot2AdsDATA RV_Data;

        /// <summary>
        /// Consecutive load failures per unit, reset to 0 by a successful load; this count sets the
        /// retry delay.
        /// </summary>
        private int retryInterstitialAttempt;
        private int retryAttempt;

        /// <summary>
        /// Clears both slots; the class is not a MonoBehaviour, so this runs only because
        /// InitConfig calls it.
        /// </summary>
        private void Start()
        {
            IV_Data.ResetData(Hot2AdsType.IV);
            RV_Data.ResetData(Hot2AdsType.RV);
        }

        /// <summary>
        /// 初始化SDK并返回广告位配置
        /// </summary>
        /// <param name="initAdEvent"></param>
        /// <returns></returns>
        public Hot2MaxToken GetMaxConfig(System.Action initAdEvent)
        {
            // The ids are filled in synchronously before returning; initAdEvent runs later, from
            // the SDK's initialized event.
            InitConfig(initAdEvent);
            return maxTokenConfig;
        }
        /// <summary>
        /// 读取广告位配置并初始化SDK
        /// </summary>
        /// <param name="initAdEvent"></param>
        public void InitConfig(System.Action initAdEvent)
        {
            Start();
            maxTokenConfig.RVKey = Hot2ConfigTool.GetSDKTokenConfig2Key("maxRV");
            maxTokenConfig.IVKey = Hot2ConfigTool.GetSDKTokenConfig2Key("maxINT");
            // Each InitConfig call adds one more subscription to this static event.
            MaxSdkCallbacks.OnSdkInitializedEvent += (MaxSdkBase.SdkConfiguration sdkConfiguration) =>
            {
                initAdEvent?.Invoke();
            };
            // The SDK key must be set before InitializeSdk is called.
            MaxSdk.SetSdkKey(Hot2ConfigTool.GetSDKTokenConfig2Key("maxID"));
            MaxSdk.InitializeSdk();
        }

        /// <summary>
        /// 初始化广告事件
        /// </summary>
        public void InitAdEvent()
        {
            InitializeInterstitialAds();
            InitializeRewardedAds();
        }

        /// <summary>
        /// IV_广告
        /// </summary>
        public void InitializeInterstitialAds()
        {
            // 设置事件
            MaxSdkCallbacks.Interstitial.OnAdLoadedEvent += OnInterstitialLoadedEvent;
            MaxSdkCallbacks.Interstitial.OnAdLoadFailedEvent += OnInterstitialFailedEvent;
            MaxSdkCallbacks.Interstitial.OnAdDisplayedEvent += OnInterstitialDisplayedEvent;
            MaxSdkCallbacks.Interstitial.OnAdClickedEvent += OnInterstitialClickedEvent;
            MaxSdkCallbacks.Interstitial.OnAdHiddenEvent += OnInterstitialDismissedEvent;
            MaxSdkCallbacks.Interstitial.OnAdDisplayFailedEvent += OnInterstitialAdFailedToDisplayEvent;
            LoadInterstitial();
        }
        private void LoadInterstitial()
        {
            MaxSdk.LoadInterstitial(maxTokenConfig.IVKey);
        }

        private void OnInterstitialLoadedEvent(string adUnitId, MaxSdkBase.AdInfo adInfo)
        {
            // Interstitial ad is ready to be shown. MaxSdk.IsInterstitialReady(interstitialAdUnitId) will now return 'true'
            // Reset retry attempt
            retryInterstitialAttempt = 0;
        }

        private void OnInterstitialFailedEvent(string adUnitId, MaxSdkBase.ErrorInfo errorInfo)
        {
            // Interstitial ad failed to load. We recommend retrying with exponentially higher delays up to a maximum delay (in this case 64 seconds).
            retryInterstitialAttempt++;
            // The delay doubles with each failure and is capped at 2^6: attempt 1 gives 2 s,
            // attempt 3 gives 8 s, and attempt 6 or later gives 64 s.
            double retryDelay = System.Math.Pow(2, System.Math.Min(6, retryInterstitialAttempt));
            float timeCount = 0;
            // The tween drives a throwaway float from 0 to 100 over retryDelay seconds, serving
            // only as a timer; its OnComplete issues the reload.
            DOTween.To(() => timeCount, a => timeCount = a, 100, (float)retryDelay)
                .OnComplete(() =>
                {
                    LoadInterstitial();
                });
            // A failed load also ends any pending show request as timed out and clears the slot.
            IV_Data.OnVideo_OverTime?.Invoke();
            IV_Data.ResetData(Hot2AdsType.IV);
        }

        private void OnInterstitialDisplayedEvent(string adUnitId, MaxSdkBase.AdInfo adInfo) { }

        private void OnInterstitialAdFailedToDisplayEvent(string adUnitId, MaxSdkBase.ErrorInfo errorInfo, MaxSdkBase.AdInfo adInfo)
        {
            // Display failure tells the caller it timed out, requests a fresh ad, and reports a
            // no-ad event; the report must come before ResetData because ResetData blanks
            // AdsDetail.
            IV_Data.OnVideo_OverTime?.Invoke();
            LoadInterstitial();
            Hot2AdjustManager.Instance.SendNoAdEvent(IV_Data.AdsDetail, Hot2AdsType.IV);
            IV_Data.ResetData(Hot2AdsType.IV);
        }

        private void OnInterstitialClickedEvent(string adUnitId, MaxSdkBase.AdInfo adInfo) { }

        private void OnInterstitialDismissedEvent(string adUnitId, MaxSdkBase.AdInfo adInfo)
        {
            // An interstitial counts as completed when it is hidden, and the caller's completion
            // runs before the slot is cleared.
            IV_Data.OnVideo_Completed?.Invoke();
            LoadInterstitial();
            Hot2AdjustManager.Instance.SendAdEvent(IV_Data.AdsDetail, Hot2AdsType.IV);
            IV_Data.ResetData(Hot2AdsType.IV);
        }


        /// <summary>
        /// RV_广告
        /// </summary>
        public void InitializeRewardedAds()
        {
            // Attach callback
            MaxSdkCallbacks.Rewarded.OnAdLoadedEvent += OnRewardedAdLoadedEvent;
            MaxSdkCallbacks.Rewarded.OnAdLoadFailedEvent += OnRewardedAdFailedEvent;
            MaxSdkCallbacks.Rewarded.OnAdDisplayedEvent += OnRewardedAdDisplayedEvent;
            MaxSdkCallbacks.Rewarded.OnAdClickedEvent += OnRewardedAdClickedEvent;
            MaxSdkCallbacks.Rewarded.OnAdHiddenEvent += OnRewardedAdDismissedEvent;
            MaxSdkCallbacks.Rewarded.OnAdDisplayFailedEvent += OnRewardedAdFailedToDisplayEvent;
            MaxSdkCallbacks.Rewarded.OnAdReceivedRewardEvent += OnRewardedAdReceivedRewardEvent;
            LoadRewardedAd();
        }

        private void LoadRewardedAd()
        {
            MaxSdk.LoadRewardedAd(maxTokenConfig.RVKey);
        }

        private void OnRewardedAdLoadedEvent(string adUnitId, MaxSdkBase.AdInfo adInfo)
        {
            // Rewarded ad is ready to be shown. MaxSdk.IsRewardedAdReady(rewardedAdUnitId) will now return 'true'

            // Reset retry attempt
            retryAttempt = 0;
        }

        private void OnRewardedAdFailedEvent(string adUnitId, MaxSdkBase.ErrorInfo errorInfo)
        {
            retryAttempt++;
            RV_Data.OnVideo_OverTime?.Invoke();
            double retryDelay = System.Math.Pow(2, System.Math.Min(6, retryAttempt));
            float timeCount = 0;
            // Same capped doubling delay as the interstitial retry, using this unit's own counter.
            DOTween.To(() => timeCount, a => timeCount = a, 100, (float)retryDelay)
                .OnComplete(() =>
                {
                    LoadRewardedAd();
                });
            RV_Data.ResetData(Hot2AdsType.RV);
        }

        private void OnRewardedAdDisplayedEvent(string adUnitId, MaxSdkBase.AdInfo adInfo) { }

        private void OnRewardedAdFailedToDisplayEvent(string adUnitId, MaxSdkBase.ErrorInfo errorInfo, MaxSdkBase.AdInfo adInfo)
        {
            LoadRewardedAd();
            RV_Data.OnVideo_OverTime?.Invoke();
            Hot2AdjustManager.Instance.SendNoAdEvent(RV_Data.AdsDetail, Hot2AdsType.RV);
            RV_Data.ResetData(Hot2AdsType.RV);
        }
        private void OnRewardedAdClickedEvent(string adUnitId, MaxSdkBase.AdInfo adInfo) { }
        /// <summary>
        /// Clearing here also drops OnVideo_Completed, so a reward event that arrives after the
        /// hide no longer reaches the caller.
        /// </summary>
        private void OnRewardedAdDismissedEvent(string adUnitId, MaxSdkBase.AdInfo adInfo)
        {
            LoadRewardedAd();
            Hot2AdjustManager.Instance.SendAdEvent(RV_Data.AdsDetail, Hot2AdsType.RV);
            RV_Data.ResetData(Hot2AdsType.RV);
        }

        private void OnRewardedAdReceivedRewardEvent(string adUnitId, MaxSdkBase.Reward reward, MaxSdkBase.AdInfo adInfo)
        {
            // Only an earned reward completes the caller's ad; one closed before it does not.
            RV_Data.OnVideo_Completed?.Invoke();
        }

        /// <summary>
        /// Only a ready ad takes over the IV slot; if no ad is ready, the given request gets
        /// OnVideo_OverTime immediately and the slot keeps its previous value.
        /// </summary>
        public void ShowIV(Hot2AdsDATA ivData)
        {
            if (MaxSdk.IsInterstitialReady(maxTokenConfig.IVKey))
            {
                IV_Data = ivData;
                MaxSdk.ShowInterstitial(maxTokenConfig.IVKey);
            }
            else
            {
                ivData.OnVideo_OverTime?.Invoke();
            }
        }
        public void ShowRV(Hot2AdsDATA rvData)
        {
            if (MaxSdk.IsRewardedAdReady(maxTokenConfig.RVKey))
            {
                RV_Data = rvData;
                // ADS_Type is forced to RV on the stored copy only.
                RV_Data.ADS_Type = Hot2AdsType.RV;
                MaxSdk.ShowRewardedAd(maxTokenConfig.RVKey);
            }
            else
            {
                rvData.OnVideo_OverTime?.Invoke();
            }
        }
    }

    public enum Hot2AdsType
    {
        IV = 0,
        RV = 1,
    }
    /// <summary>
    /// Per-request data: the ad kind, a detail string forwarded to Hot2AdjustManager, and the
    /// caller's timeout and completion callbacks.
    /// </summary>
    public struct Hot2AdsDATA
    {
        public Hot2AdsType ADS_Type;
        /// <summary>
        /// 自定义的广告事件
        /// </summary>
        public string AdsDetail;
        public System.Action OnVideo_OverTime;
        public System.Action OnVideo_Completed;

        /// <summary>
        /// Nulls both callbacks so later SDK events find nothing to call, and blanks AdsDetail.
        /// </summary>
        public void ResetData(Hot2AdsType type)
        {
            OnVideo_Completed = null;
            OnVideo_OverTime = null;
            ADS_Type = type;
            AdsDetail = "";
        }
    }


}
