/*
 * Wraps one AdMob interstitial and turns its show-and-close cycle into an observable. Request
 * throws away any previous native ad, builds a new one for the unit ID, wires the base class
 * handlers to its events and starts loading. ShowInterstitialAsObservable shows a loaded ad and
 * returns a fresh subject, which emits and completes one frame after the ad closes, or on the next
 * frame in the editor. The subject is held in the inherited _showRequest, so only the latest show
 * call receives the result.
 */
using System;
using GoogleMobileAds.Api;
using UniRx;
using UnityEngine;

namespace GoogleMobileAds {
    public class InterstitialAd : GoogleAd {
        private GoogleMobileAds.Api.InterstitialAd _interstitial;

        public InterstitialAd(string unitAdIdiOS, string unitAdIdAndroid) : base(unitAdIdiOS, unitAdIdAndroid) { }
        /// <summary>
        /// False until the first Request creates the native object, and false again after each
        /// Request until the new load finishes.
        /// </summary>
        public override bool IsLoaded => _interstitial != null && _interstitial.IsLoaded();

        /// <summary>広告をリクエスト</summary>
        public override void Request() {
            base.Request();

            // インスタンスチェック
            if (_interstitial == null) {
            } else {
                // 広告の終了
                _interstitial.Destroy();
            }

            _interstitial = null;

            // リクエスト生成
            _interstitial = new GoogleMobileAds.Api.InterstitialAd(UnitAdId);

            // Handlers are attached to each new instance, since the old instance is dropped above.
            _interstitial.OnAdLoaded           += HandleOnAdLoaded;
            _interstitial.OnAdFailedToLoad     += HandleOnAdFailedToLoad;
            _interstitial.OnAdOpening          += HandleOnAdOpened;
            _interstitial.OnAdClosed           += HandleOnAdClosed;
            _interstitial.OnAdLeavingApplication += HandleOnAdLeavingApplication;

            // Load the interstitial with the request.
            var request = new AdRequest.Builder().AddTestDevice("TEST_DEVICE_ID").Build();

            _interstitial.LoadAd(request);
        }

        /// <summary>
        /// A close counts as success: one value is emitted and the subject completes on the next
        /// frame on the main thread; with no show pending, the null checks make this do nothing.
        /// </summary>
        protected override void HandleOnAdClosed(object sender, EventArgs args) {
            base.HandleOnAdClosed(sender, args);

            // Requestに対し成功を返す
            Observable.NextFrame()
                      .SubscribeOnMainThread()
                      .Subscribe(_ => {
                                     _showRequest?.OnNext(Unit.Default);
                                     _showRequest?.OnCompleted();
                                 });
        }

        /// <summary>広告表示のObservableを返す</summary>
        public IObservable<Unit> ShowInterstitialAsObservable() {
            // インスタンスチェック
            if (!IsLoaded) {
                // 再読み込みして、ロードされているかチェック
                Request();

                // When nothing is loaded, the caller gets an error at once, while the Request
                // above starts a load for the next try.
                return Observable.Throw<Unit>(new Exception("IsNotLoadedInterstitial"));
            }

            // 既にRequestが生成されていればキャンセル
            _showRequest?.Dispose();

            // Disposing the old subject means a caller still waiting on an earlier show receives
            // nothing more.
            _showRequest = null;

            _interstitial.Show();

            _showRequest = new Subject<Unit>();

            // In the editor, the subject is completed on the next frame without waiting for a
            // close event.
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

        /// <summary>
        /// Requires that Request has run at least once, because _interstitial is null before that.
        /// </summary>
        public void Destroy() {
            _interstitial.Destroy();
        }
    }
}
