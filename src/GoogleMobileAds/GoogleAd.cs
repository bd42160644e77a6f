/*
 * Base for ad types. It picks the iOS or Android unit ID by runtime platform, tracks whether an ad
 * is loaded, and holds the subject that a show request waits on. Subclasses attach these handlers
 * to their SDK view. A successful load sets IsLoaded. A failed load clears it and, on the next
 * frame, errors the pending subject with FailedToReceiveAd, which callers match on.
 */
using GoogleMobileAds.Api;
using UniRx;
using UnityEngine;

namespace GoogleMobileAds
{
	public abstract class GoogleAd
	{
		protected readonly string UnitAdIdiOS;
		protected readonly string UnitAdIdAndroid;
		// 実行中のプラットフォームの広告ユニットID
		protected string UnitAdId => Application.platform == RuntimePlatform.IPhonePlayer ? UnitAdIdiOS : UnitAdIdAndroid;
		/// <summary>
		/// Subclasses create this for each show request; null means nobody is waiting.
		/// </summary>
		protected Subject<Unit> _showRequest;

		public virtual bool IsLoaded { get; private set; }

		protected GoogleAd(string unitAdIdiOS, string unitAdIdAndroid)
		{
			UnitAdIdiOS = unitAdIdiOS;
			UnitAdIdAndroid = unitAdIdAndroid;
		}

		/// <summary>
		/// 広告読み込み
		/// </summary>
		public virtual void Request()
		{
			// Cleared on every new request, so IsLoaded reflects only the latest load.
			IsLoaded = false;
		}

		// 広告を押した時に呼ばれる
		protected void HandleOnAdLeavingApplication(object sender, System.EventArgs eventArgs) { }
		// 広告がロードした時
		protected virtual void HandleOnAdLoaded(object sender, System.EventArgs args)
		{
			Debug.Log("HandleAdLoaded event received");
			IsLoaded = true;
		}

		// 広告読み込みに失敗した時
		protected virtual void HandleOnAdFailedToLoad(object sender, AdFailedToLoadEventArgs args)
		{
			Debug.Log("HandleFailedToReceiveAd event received with message: " + args.Message);
			IsLoaded = false;

            // AndroidはNextFrameのタイミングでErrorを送らないとShowAsObservableの待機状態が終了してくれない
            Observable.NextFrame().SubscribeOnMainThread().Subscribe(_ => _showRequest?.OnError(new System.Exception("FailedToReceiveAd")));
		}

		// 広告が表示された時
		protected void HandleOnAdOpened(object sender, System.EventArgs args)
		{
			Debug.Log("HandleAdOpened event received");
		}

		// 広告が閉じられた時
		protected virtual void HandleOnAdClosed(object sender, System.EventArgs args)
		{
			Debug.Log("HandleAdClosed event received");
		}

		protected void HandleOnAdLeftApplication(object sender, System.EventArgs args)
		{
			Debug.Log("HandleAdLeftApplication event received");
		}
	}
}
