/*
 * Runs the hint flow for the current chapter. Pressing the hint button offers a reward video, and
 * a successful view advances the chapter's stored hint level from nothing to hint to answer, shows
 * it in the panel and saves storage. Start polls DataManager.ChapterNumber every 0.1 s; on each
 * change it updates the button sprite for normal and fox chapters or hides the icon for labyrinth
 * chapters. While the flow runs, AdManager's interstitial flag stays false, and each way out sets
 * it true again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class HintManager : SingletonMonoBehaviour<HintManager> {
    [SerializeField]
    private GameObject HintPanel;

    [SerializeField]
    private Text ChapterName;

    [SerializeField]
    private Text Message;

    [SerializeField]
    private Text ButtonLabel;

    [SerializeField]
    private Image HintTitleImage;

    [SerializeField]
    private Sprite SpriteAnswer;

    [SerializeField]
    private Button ButtonHint; // ヒントボタン

    [SerializeField]
    private Transform _dialogCanvas;
    
    [SerializeField]
    private Image ButtonImage;
    [SerializeField]
    private List<Sprite> HintButtonImages;

    /// <summary>
    /// Read-only access for HintIcon, which uses the first sprite for unseen hints and the last
    /// sprite otherwise.
    /// </summary>
    public List<Sprite> HintButtonImage => HintButtonImages;

    // Start is called before the first frame update
    public void Start() {
        // Polling plus DistinctUntilChanged runs the body only when the chapter number changes,
        // and once for the first value; AddTo ties the poll to this component's lifetime.
        Observable.Interval(TimeSpan.FromSeconds(0.1f))
            .Select(_ => DataManager.ChapterNumber)
            .DistinctUntilChanged()
            .Subscribe(chapter => {
                           // Chapters that are in none of the three lists leave both the button
                           // and the icon untouched.
                           if (ChartManager.NormalChapters.Contains(chapter) ||
                               ChartManager.FoxChapters.Contains(chapter)) {
                               if (ButtonImage != null) {
                                   var hint = GameManager.Storage.HintDataList[chapter];

                                   if (hint != null) {
                                       if (0 < hint.Level) {
                                           // Any level seen uses the last sprite, as ShowHint and
                                           // HintIcon do.
                                           ButtonImage.sprite = HintButtonImages.Last();
                                       } else if (hint.Level == 0) {
                                           ButtonImage.sprite = HintButtonImages.First();
                                       }
                                   }
                               }
                           } else if (ChartManager.LabyrinthChapters.Contains(chapter)) {
                               // Requires a HintIcon to exist in the scene when a labyrinth
                               // chapter becomes current.
                               FindObjectOfType<HintIcon>().Hide();
                           }
                       })
            .AddTo(this);
    }

    /// <summary>
    /// Called after a rewarded view, or directly from OnHintButton for an answer already seen. It
    /// raises the level by one, caps it at 2, then shows level 1 as hint text or level 2 as the
    /// answer with the hint button hidden. For example, a stored 1 becomes 2, and a stored 2
    /// becomes 3 and is capped back to 2, so an answer can be shown again at no cost.
    /// </summary>
    public void ShowHint() {
        // 5秒後にインタースティシャル広告を表示可能に(連続でインタースティシャル広告が表示されるのを防ぐ)
        Observable.Timer(TimeSpan.FromSeconds(5))
                  .Subscribe(_ => { AdManager.Instance.CanShowInterstital = true; })
                  .AddTo(this);

        // Unlike OnHintButton, this lookup has no null check; OnHintButton returns on null before
        // it ever calls here.
        var hint = GameManager.Storage.HintDataList[DataManager.ChapterNumber]; // ヒントデータの取得

        hint.Level++;

        // ヒントレベルの上限は2（他チャプターのヒントボタンを押した時に3～5となる時があるため）
        if (2 <= hint.Level) {
            hint.Level = 2;
        }

        // ヒント表示
        HintPanel.SetActive(true);

        ChapterName.text = hint.ChapterName;

        // After the increment and cap, any stored level from 0 upward ends as 1 or 2, so these two
        // cases cover it.
        switch (hint.Level) {
            case 1:
                Message.text = hint.Hint1;
                ButtonLabel.text = "解答を見る";
                if (ButtonImage != null) {
                    ButtonImage.sprite = HintButtonImages[1];
                }
                break;
            case 2:
                HintTitleImage.sprite = SpriteAnswer;
                // SetNativeSize resizes the title image to the answer sprite's own dimensions.
                HintTitleImage.SetNativeSize();
                Message.text = hint.Answer;
                // Hiding the button ends the flow for this chapter, since nothing is left to
                // reveal.
                ButtonHint.gameObject.SetActive(false);
                if (ButtonImage != null) {
                    ButtonImage.sprite = HintButtonImages[1];
                }
                break;
        }

        // The entry is written back into the list before SaveStorage so that the new level is
        // persisted.
        GameManager.Storage.HintDataList[DataManager.ChapterNumber] = hint;

        GameManager.Instance.SaveStorage();

        // firebase用
        FirebaseManager.WatchAd("Hint", hint.Level == 1 ? "First" : "Answer");
    }

    // ヒントボタンが押された時のメソッド
    public void OnHintButton() {
        // Interstitials are blocked while the hint flow runs; ShowHint unblocks them 5 s after
        // success, and a No or a failed video at once.
        AdManager.Instance.CanShowInterstital = false;

        var hint = GameManager.Storage.HintDataList[DataManager.ChapterNumber]; // ヒントデータの取得

        if (hint == null) {
            return;
        }

        // 解答を閲覧済みならば
        if (2 <= hint.Level) {
            // An answer already revealed is shown again without a video.
            ShowHint();

            return;
        }

        // Level 1 asks the player to watch a video for the answer, and level 0 asks for the hint.
        var message = 1 <= hint.Level ? "動画を見て解答を見ますか？" : "動画を見てヒントを見ますか？";

        // Without an assigned dialog canvas, the confirmation is skipped and the video starts at
        // once.
        if (_dialogCanvas) {
            Dialog.ShowAsObservable(_dialogCanvas, message, "はい", "いいえ")
                  .Do(dialog => dialog.OnClickNoAsObservable.Subscribe(_ => { AdManager.Instance.CanShowInterstital = true; }))
                  .SelectMany(dialog => dialog.OnClickYesAsObservable)
                  .Subscribe(__ => {
                      // The video either succeeds, which runs ShowHint and its 5 s delayed
                      // unblock, or errors, which shows a message and unblocks interstitials at
                      // once through the Subscribe error handler.
                      AdManager.Instance.GoogleAds.RewardVideo.ShowRewardMovieAsObservable()
                                                       .DoOnError(error => {
                                                                      var errorMessage = string.Empty;

                                                                      // Any other error, for example
                                                                      // NotProvideReward_EarlyClose from an early close,
                                                                      // leaves errorMessage empty, so an OK dialog is
                                                                      // still requested with blank text.
                                                                      switch (error.Message) {
                                                                          case "FailedToReceiveAd":
                                                                          case "IsNotLoadedRewardMovie":
                                                                              errorMessage = "広告準備中です\nもう一度お試しください";

                                                                              break;
                                                                          case "NetworkNotReachable":
                                                                              errorMessage = "電波状況をお確かめください";

                                                                              break;
                                                                      }

                                                                      Dialog.ShowAsObservable(_dialogCanvas, errorMessage, "OK").Subscribe();
                                                                  })
                                                       .Subscribe(_ => { ShowHint(); }, error => { AdManager.Instance.CanShowInterstital = true; });
                  });
        } else {
            // Same handling as the dialog branch, minus the confirmation step.
            AdManager.Instance.GoogleAds.RewardVideo.ShowRewardMovieAsObservable()
                                             .DoOnError(error => {
                                                            var errorMessage = string.Empty;

                                                            switch (error.Message) {
                                                                case "FailedToReceiveAd":
                                                                case "IsNotLoadedRewardMovie":
                                                                    errorMessage = "広告準備中です\nもう一度お試しください";

                                                                    break;
                                                                case "NetworkNotReachable":
                                                                    errorMessage = "電波状況をお確かめください";

                                                                    break;
                                                            }

                                                            Dialog.ShowAsObservable(_dialogCanvas, errorMessage, "OK").Subscribe();
                                                        })
                                             .Subscribe(_ => { ShowHint(); }, error => { AdManager.Instance.CanShowInterstital = true; });
        }
    }
}
