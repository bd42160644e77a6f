/*
 * Builds the app's AdMob ad objects. The constructor turns on the iOS pause-on-background setting
 * and initializes the SDK with the app ID for the running platform. It then creates a banner, an
 * interstitial and a reward video wrapper, and starts loads for the last two at once so they can
 * be ready before first use. Every ID depends on the build type: debug builds use one fixed set of
 * strings and other builds use another.
 */
using UnityEngine;

namespace GoogleMobileAds {
    public class GoogleAds {
        public GoogleAds() {
            GoogleMobileAds.Api.MobileAds.SetiOSAppPauseOnBackground(true);

            // AdMob広告初期化
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                GoogleMobileAds.Api.MobileAds.Initialize(AppId_iOS);
            } else if (Application.platform == RuntimePlatform.Android) {
                GoogleMobileAds.Api.MobileAds.Initialize(AppId_Android);
            }

            // The banner gets both platform IDs but, unlike the two full-screen ads, makes no
            // request here.
            Banner = new BannerAd(BannerId_iOS, BannerId_Android);

            Interstitial = new InterstitialAd(InterstitialId_iOS, InterstitialId_Android);
            Interstitial.Request();

            RewardVideo = new RewardVideoAd(RewardVideoId_iOS, RewardVideoId_Android);
            RewardVideo.Request();
        }

        /// <summary>バナーインスタンスを返す</summary>
        public BannerAd Banner { get; }

        /// <summary>インタースティシャルインスタンスを返す</summary>
        public InterstitialAd Interstitial { get; }

        /// <summary>リワードビデオインスタンスを返す</summary>
        public RewardVideoAd RewardVideo { get; }

        // アプリケーションID
        private static readonly string AppId = UnityEngine.Debug.isDebugBuild?"ca-app-pub-3940256099942544":"ca-app-pub-XXXXXXXXXXXXXXXX";

        /// <summary>
        /// App IDs join the shared prefix with a tilde part, while the unit IDs below join it with
        /// a slash part; all of these statics are fixed once per run by Debug.isDebugBuild.
        /// </summary>
        private static readonly string AppId_Android = AppId + (UnityEngine.Debug.isDebugBuild ? "~3347511713" : "~YYYYYYYYYY");
        private static readonly string AppId_iOS     = AppId + (UnityEngine.Debug.isDebugBuild ? "~1458002511" : "~YYYYYYYYYY");

        // バナー広告ID
        private static readonly string BannerId_Android = AppId + (UnityEngine.Debug.isDebugBuild ? "/6300978111" : "/BANNER_UNIT_ID");
        private static readonly string BannerId_iOS     = AppId + (UnityEngine.Debug.isDebugBuild ? "/2934735716" : "/BANNER_UNIT_ID");

        // インタースティシャル広告ID
        private static readonly string InterstitialId_Android = AppId + (UnityEngine.Debug.isDebugBuild ? "/1033173712" : "/INTERSTITIAL_UNIT_ID");
        private static readonly string InterstitialId_iOS     = AppId + (UnityEngine.Debug.isDebugBuild ? "/4411468910" : "/INTERSTITIAL_UNIT_ID");

        // リワードビデオ広告ID
        private static readonly string RewardVideoId_Android = AppId + (UnityEngine.Debug.isDebugBuild ? "/5224354917" : "/REWARD_VIDEO_UNIT_ID");
        private static readonly string RewardVideoId_iOS     = AppId + (UnityEngine.Debug.isDebugBuild ? "/1712485313" : "/REWARD_VIDEO_UNIT_ID");
    }
}
