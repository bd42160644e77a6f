/*
 * Wraps the shared reward-based video instance and reports through an observable whether the user
 * earned the reward. The constructor wires the base and local handlers to the instance's events
 * once. Request loads the next video for the unit ID, and ShowRewardMovieAsObservable checks load
 * state and network before showing and returns a new subject kept in the inherited _showRequest. A
 * reward event completes that subject on the next frame, a close without a prior reward sends it
 * an error, and every close starts loading the next video.
 */
using System;
using GoogleMobileAds.Api;
using UniRx;
using UnityEngine;

namespace GoogleMobileAds {
    public class RewardVideoAd : GoogleAd {
        /// <summary>
        /// Cleared when playback starts and set by the reward event; read on close to tell a
        /// finished view from an early close.
        /// </summary>
        private bool _isRewardProvide = false;
        private readonly GoogleMobileAds.Api.RewardBasedVideoAd _rewardBasedVideoAd; // インスタンス(シングルトン)

        public RewardVideoAd(string unitAdIdiOS, string unitAdIdAndroid) : base(unitAdIdiOS, unitAdIdAndroid) {
            // Handlers are attached here rather than in Request because the same instance is kept
            // across every load.
            _rewardBasedVideoAd                    = RewardBasedVideoAd.Instance;
            _rewardBasedVideoAd.OnAdLoaded         += HandleOnAdLoaded;
            _rewardBasedVideoAd.OnAdFailedToLoad   += HandleOnAdFailedToLoad;
            _rewardBasedVideoAd.OnAdOpening        += HandleOnAdOpened;
            _rewardBasedVideoAd.OnAdStarted        += HandleOnAdStarted;
            _rewardBasedVideoAd.OnAdRewarded       += HandleOnAdRewarded;
            _rewardBasedVideoAd.OnAdClosed         += HandleOnAdClosed;
            _rewardBasedVideoAd.OnAdLeavingApplication += HandleOnAdLeavingApplication;
        }

        public override bool IsLoaded => _rewardBasedVideoAd != null && _rewardBasedVideoAd.IsLoaded();

        /// <summary>広告をリクエスト</summary>
        public override void Request() {
            base.Request();

            // AdMob広告初期化
            var request = new AdRequest.Builder().AddTestDevice("TEST_DEVICE_ID").Build();

            // Unlike the interstitial, no new object is made; only a new load is started on the
            // shared instance.
            _rewardBasedVideoAd.LoadAd(request, UnitAdId);
        }

        /// <summary>
        /// Clearing the flag at the start of each playback keeps a reward from an earlier view from
        /// counting for this one.
        /// </summary>
        private void HandleOnAdStarted(object sender, EventArgs args) {
            _isRewardProvide = false;
            Debug.Log("HandleAdOpened event received");
        }

        private void HandleOnAdRewarded(object sender, Reward args) {
            Debug.Log("HandleRewardBasedVideoRewarded event received for " + args.Amount + " " + args.Type);

            // Set synchronously, before the deferred completion, so the close handler that runs
            // later sees the reward and sends no error.
            _isRewardProvide = true;

            // Requestに対し成功を返す
            Observable.NextFrame()
                      .SubscribeOnMainThread()
                      .Subscribe(_ => {
                                     _showRequest?.OnNext(Unit.Default);
                                     _showRequest?.OnCompleted();
                                 });
        }

        /// <summary>
        /// Every close starts the next load, whether or not a reward was earned.
        /// </summary>
        protected override void HandleOnAdClosed(object sender, EventArgs args) {
            base.HandleOnAdClosed(sender, args);

            // 早期ClosedならRequestに対しエラーを返す
            Request();

            // Without a prior reward event, the caller receives NotProvideReward_EarlyClose on the
            // next frame.
            if (!_isRewardProvide) {
                Observable.NextFrame()
                          .SubscribeOnMainThread()
                          .Subscribe(_ => {
                                         _showRequest?.OnError(new Exception("NotProvideReward_EarlyClose"));
                                     });
            }
        }

        /// <summary>リワードビデオ広告表示のObservableを返す</summary>
        public IObservable<Unit> ShowRewardMovieAsObservable() {
            // ロードされていなければ
            if (!IsLoaded) {
                // 再読み込みして、ロードされているかチェック
                Request();

                // A missing load fails at once with IsNotLoadedRewardMovie, which the hint and
                // museum flows turn into a try-again message; the Request above prepares the next
                // attempt.
                return Observable.Throw<Unit>(new Exception("IsNotLoadedRewardMovie"));
            }

            // Checked only after the load check, so an unloaded ad with no network reports
            // IsNotLoadedRewardMovie rather than NetworkNotReachable.
            if (Application.internetReachability == NetworkReachability.NotReachable) {
                return Observable.Throw<Unit>(new Exception("NetworkNotReachable"));
            }

            // 既にRequestが生成されていればキャンセル
            _showRequest?.Dispose();

            // A pending earlier show is cut off by disposing its subject before the new one
            // replaces it.
            _showRequest = null;

            _rewardBasedVideoAd.Show();

            _showRequest = new Subject<Unit>();

            // In the editor, the subject succeeds on the next frame, so callers proceed as if the
            // reward had been earned.
            if (Application.isEditor) {
                Observable.NextFrame()
                          .SubscribeOnMainThread()
                          .Subscribe(_ => {
                                         _showRequest.OnNext(Unit.Default);
                                         _showRequest.OnCompleted();
                                     });
            }

            return _showRequest;
        }
    }
}
