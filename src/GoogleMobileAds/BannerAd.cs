/*
 * Banner ad shown at the bottom of the screen in the smart banner size. Each show request destroys
 * the previous view, then builds and loads a new one. It returns a subject that emits once and
 * completes when the ad loads, or errors if loading fails. In the editor that subject is also
 * signalled on the next frame. Hiding just hides the current view.
 */
using System;
using GoogleMobileAds.Api;
using UniRx;
using UnityEngine;

namespace GoogleMobileAds
{
	public class BannerAd : GoogleAd
	{
		private BannerView _bannerView;

		public BannerAd(string unitAdIdiOS, string unitAdIdAndroid) :
		base(unitAdIdiOS, unitAdIdAndroid) { }

		/// <summary>
		/// 広告インスタンスの生成
		/// </summary>
		public override void Request()
		{
			base.Request();

			// Destroying the old view before creating a new one keeps a single banner per request.
			_bannerView?.Destroy();

			//広告の設定
			_bannerView = new BannerView(UnitAdId, AdSize.SmartBanner, AdPosition.Bottom);

			//広告のイベント登録
			_bannerView.OnAdLoaded += this.HandleOnAdLoaded;
			_bannerView.OnAdFailedToLoad += this.HandleOnAdFailedToLoad;
			_bannerView.OnAdOpening += this.HandleOnAdOpened;
			_bannerView.OnAdClosed += this.HandleOnAdClosed;
			_bannerView.OnAdLeavingApplication += this.HandleOnAdLeavingApplication;

			//広告を要求
			AdRequest request = new AdRequest.Builder()
				.AddTestDevice("TEST_DEVICE_ID")
				.Build();

			_bannerView.LoadAd(request);
		}
		
		/// <summary>
		/// 広告の表示/非表示
		/// </summary>
		/// <param name="isShow"></param>
		public IObservable<Unit> ShowBannerAsObservable(bool isShow)
		{
			if (isShow)
			{
                _showRequest?.Dispose();
				// The subject is null while Request runs, so no load callback can reach an old
				// caller.
				_showRequest = null;
                // 広告読み込み
                Request();

				_showRequest = new Subject<Unit>();

				// In the editor the subject is signalled on the next frame without waiting for a
				// load event.
				if (Application.isEditor)
				{
					Observable.NextFrame().SubscribeOnMainThread().Subscribe(_ =>
					{
						_showRequest.OnNext(Unit.Default);
						_showRequest.OnCompleted();
					});
				}
				return _showRequest;
			}
			else
			{
				_bannerView?.Hide();

				// Hiding returns a stream that completes at once with no value.
				return Observable.Empty<Unit>();
			}
		}

		// 広告がロードした時
		protected override void HandleOnAdLoaded(object sender, System.EventArgs args)
		{
			base.HandleOnAdLoaded(sender, args);

			// AndroidはNextFrameのタイミングでshowできない
			Observable.NextFrame().SubscribeOnMainThread().Subscribe(_ =>
			{
				// The null checks cover a load that arrives when no show request is pending.
				_showRequest?.OnNext(Unit.Default);
				_showRequest?.OnCompleted();
			});
		}
    }
}
