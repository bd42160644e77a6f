/*
 * Handles the dead-end screen buttons. One returns to the title with 0.5 second fades, and the
 * other retries the current chapter. Retry works only for normal and fox chapters. If the chapter
 * is not cleared and its hint level is 2, it offers a reward video that starts the correct route.
 * In every other case it logs a restart and calls the chapter's own label.
 */
using System.Linq;
using GoogleMobileAds;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;

public class EventDeadEnd : MonoBehaviour
{
	public void OnTitleButton()
	{
		FadeManager.Instance.Transitioner.FadeIn(0.5f).DoOnCompleted(() =>
		{
			SceneManager.LoadScene("title");
		}).Concat(FadeManager.Instance.Transitioner.FadeOut(0.5f)).Subscribe();
	}

	public void OnRetry()
	{
		// The canvas is found by object name, so dialogs attach to whichever object is named
		// DialogCanvas.
		var canvasObj = GameObject.Find("DialogCanvas").transform;

		// ボツシーン以外では利用しない
		var data = GameManager.Storage.ProgressDataList.Find(p => p.ChapterNumber == DataManager.ChapterNumber);
		if (!ChartManager.NormalChapters.Contains(data.ChapterNumber) && !ChartManager.FoxChapters.Contains(data.ChapterNumber))
		{
			return;
		}

		// ヒントがなくなり未クリア、動画視聴後のチャプターかどうか
		var hintData = GameManager.Storage.HintDataList[data.ChapterNumber];
		if (!data.IsCompleted && hintData != null && hintData.Level == 2)
		{
			var title = "動画を見ると正解ルートから開始することができます。見ますか？";
			Dialog.ShowAsObservable(canvasObj, title, "はい", "いいえ").Subscribe(dialog =>
			{
				// Declining the video opens a second dialog. Only its yes button restarts from the
				// chapter's label; its no button just closes it.
				dialog.OnClickNoAsObservable.Subscribe(_ =>
				{
					title = "シナリオのはじめから開始しますか？";
					Dialog.ShowAsObservable(canvasObj, title, "はい", "いいえ").Subscribe(dialog2 =>
					{
						dialog2.OnClickYesAsObservable.Subscribe(_2 =>
						{
							GameManager.Instance.CallScenario(CallScenario.Mode.StartLabel, data.Label);
						});
					});
				});

				dialog.OnClickYesAsObservable.Subscribe(_ =>
				{
					// Interstitials are suppressed during the reward video and come back 5 seconds
					// after the reward, or at once if it fails.
					AdManager.Instance.CanShowInterstital = false;
					AdManager.Instance.GoogleAds.RewardVideo.ShowRewardMovieAsObservable()
					.DoOnError(error =>
					{
						var errorString = string.Empty;
						// Any other message leaves the text empty. The dialog still opens with
						// only an OK button, because null hides the no button.
						switch (error.Message)
						{
							case "FailedToReceiveAd":
							case "IsNotLoadedRewardMovie":
								errorString = "広告準備中です\nもう一度お試しください";
								break;
							case "NetworkNotReachable":
								errorString = "電波状況をお確かめください";
								break;
						}

						Dialog.ShowAsObservable(canvasObj, errorString, "OK", null).Subscribe();
					}).Subscribe(__ =>
					{
						Observable.Timer(System.TimeSpan.FromSeconds(5)).Subscribe(t =>
						{
							AdManager.Instance.CanShowInterstital = true;
						}).AddTo(this);

						FirebaseManager.WatchAd("DeadEnd", "TrueChapterStart");

						var label = string.Empty;
						if (ChartManager.NormalChapters.Contains(data.ChapterNumber))
						{
							// For example, chapter 5 gives the label "5正解".
							label = data.ChapterNumber + "正解";
						}
						else if (ChartManager.FoxChapters.Contains(data.ChapterNumber))
						{
							// The route number is the 1-based position in FoxChapters, so the
							// chapter at index 0 gives route 1.
							var routeNum = ChartManager.FoxChapters.ToList().IndexOf(data.ChapterNumber) + 1;
							label = "*特別編" + routeNum + "正解ルート";
						}

						GameManager.Instance.CallScenario(CallScenario.Mode.StartLabel, label);
					}, error => AdManager.Instance.CanShowInterstital = true);
		         });
			});
		}
		else
		{
			FirebaseManager.WatchAd("DeadEnd", "ChapterRestart");
			GameManager.Instance.CallScenario(CallScenario.Mode.StartLabel, data.Label);
		}
	}
}
