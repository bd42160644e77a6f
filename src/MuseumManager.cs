/*
 * Drives a gallery of unlockable images. MuseumData describes each entry and decides from saved
 * progress whether its unlock condition is met, and MuseumManager builds one row per stored entry
 * and handles row clicks. A click either shows an unlocked image, spends one unlock credit on an
 * entry whose condition is met, offers a reward video to refill credits when none remain, or shows
 * the entry's condition text. Credits, unlock flags and progress all live in GameManager.Storage,
 * and each change is saved at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The chapter an entry belongs to; other values are chapter numbers.
/// </summary>
public enum Chapter {
    Tutorial = -1
}

/// <summary>
/// Selects which progress flag unlocks an entry: Normal uses chapter completion and DeadEnd uses
/// the dead-end flag.
/// </summary>
public enum Route {
    Normal,
    DeadEnd
}

[Serializable]
public class MuseumData {
    public int Index;
    public Chapter Chapter; // 章
    public Route Route; // Normal, DeadEnd
    public string Title;
    public string ImageName;
    public string Conditions;
    public bool IsUnlock;

    /// <summary>
    /// The chapter and route integers are cast without range checks, and IsUnlock starts false.
    /// </summary>
    public MuseumData(int index, int chapter, int route, string title, string imageName, string conditions) {
        Index     = index;
        Chapter   = (Chapter) chapter;
        Route     = (Route) route;
        Title     = title;
        ImageName = imageName;
        Conditions = conditions;
    }

    /// <summary>条件を達成しているかどうか</summary>
    public bool IsConditionClear() {
        switch (Chapter) {
            case Chapter.Tutorial:
                return GameManager.Storage.TutorialUnlock;
            default:
                // Takes the first progress entry whose ChapterNumber matches; if the chapter has
                // no entry yet, the condition counts as unmet.
                var chapter = GameManager.Storage.ProgressDataList.Find(p => p.ChapterNumber == (int) Chapter);

                if (chapter == null) {
                    return false;
                }

                // For example, a DeadEnd entry for chapter 3 is met once chapter 3's progress has
                // IsDeadEnd set, whatever IsCompleted holds.
                return Route == Route.Normal ? chapter.IsCompleted : chapter.IsDeadEnd;
        }
    }
}

public class MuseumManager : MonoBehaviour {
    [SerializeField]
    private Transform _contentsParent; // コンテンツの親

    [SerializeField]
    private MuseumRow _museumRowPrefab;

    [SerializeField]
    private MuseumPanel _museumPanel;

    /// <summary>
    /// Sprites are matched to entries by sprite name equal to ImageName; with no match, Find yields
    /// null and the panel receives null.
    /// </summary>
    [SerializeField]
    private List<Sprite> _imageList;

    [SerializeField]
    private Transform _dialogParent;

    [SerializeField]
    private Transform _canvas;

    [SerializeField]
    private Text _txtFooter;

    private void Start() {
        Load();
    }

    /// <summary>資料を解禁する</summary>
    private void Unlock(MuseumData data) {
        // 解禁
        GameManager.Storage.MuseumDataList.Find(m => m.Index == data.Index).IsUnlock = true;
        
        // Requires an entry with the same Index in MuseumDataList, because the result of Find is
        // used without a check.
        GameManager.Instance.SaveStorage();

        _museumPanel.Show(_imageList.Find(image => image.name == data.ImageName));

        // リロード
        Load();
    }

    /// <summary>読み込み</summary>
    private void Load() {
        // All existing rows are destroyed before the rebuild so that rows are not stacked on
        // repeated loads.
        foreach (Transform tran in _contentsParent.transform) {
            Destroy(tran.gameObject);
        }

        // The footer always shows the maximum, RewardUnlockMaxCount.
        _txtFooter.text = $"条件を達成すると資料を解禁することができます（{GameManager.Storage.MuseumUnlockCount}/{GameManager.RewardUnlockMaxCount}）";

        // 生成
        GameManager.Storage.MuseumDataList.ToObservable().Subscribe(data => {
            // One row is created per stored entry, in list order, under the content parent.
            var museumRow = Instantiate(_museumRowPrefab, _contentsParent);
            museumRow.transform.localScale = Vector3.one;
            // SetValueAndForceNotify makes the row refresh its look even if the property already
            // held this same object.
            museumRow.MuseumDataProperty.SetValueAndForceNotify(data);

            // Branches are tried in order: already unlocked; condition met with credits left; no
            // credits left, which offers the video even when the condition is unmet; and finally
            // the condition text.
            museumRow.OnClickButtonAsObservable.Subscribe(selectData => {
                // 解禁されている場合
                if (selectData.IsUnlock) {
                    _museumPanel.Show(_imageList.Find(image => image.name == selectData.ImageName));
                }
                // 条件を達成している場合
                else if (selectData.IsConditionClear() && 0 < GameManager.Storage.MuseumUnlockCount) {
                    var message =
                        $"この資料を見ますか？（{GameManager.Storage.MuseumUnlockCount}/{GameManager.RewardUnlockMaxCount}）";

                    Dialog.ShowAsObservable(_canvas, message, "はい", "いいえ")
                          .SelectMany(dialog => dialog.OnClickYesAsObservable)
                          .Subscribe(__ => {
                              // Spends one credit before unlocking; for example, 3 credits become
                              // 2, and the rebuilt footer shows 2 over RewardUnlockMaxCount.
                              GameManager.Storage.MuseumUnlockCount--;
                              GameManager.Instance.SaveStorage();
                              Unlock(selectData);
                              _museumPanel.Show(_imageList.Find(image => image.name == selectData.ImageName));
                              Load();
                          });
                }
                // 回数が0回なら
                else if (GameManager.Storage.MuseumUnlockCount == 0) {
                    // Reached only with zero credits, since the branch before it handles any
                    // positive count whose condition is met.
                    var message = $"動画を見て資料解禁数を増やしますか？";

                    Dialog.ShowAsObservable(_canvas, message, "はい", "いいえ")
                          .SelectMany(dialog => dialog.OnClickYesAsObservable)
                          .Subscribe(__ => {
                              // インタースティシャル広告を表示しないように
                              AdManager.Instance.CanShowInterstital = false;

                              // リワード広告を表示
                              AdManager.Instance.GoogleAds.RewardVideo
                                                               .ShowRewardMovieAsObservable()
                                                               .DoOnError(error => {
                                                                   // Same mapping as the hint flow: load failures and
                                                                   // network loss get their own text, and any other
                                                                   // error gets an empty message.
                                                                   var errorMessage = string.Empty;

                                                                   switch (error.Message) {
                                                                       case "FailedToReceiveAd":
                                                                       case "IsNotLoadedRewardMovie":
                                                                           errorMessage
                                                                               = "広告準備中です\nもう一度お試しください";

                                                                           break;
                                                                       case "NetworkNotReachable":
                                                                           errorMessage = "電波状況をお確かめください";

                                                                           break;
                                                                   }

                                                                   Dialog.ShowAsObservable(_canvas, errorMessage, "OK")
                                                                         .Subscribe();
                                                               })
                                                               .Subscribe(_ => {
                                                                   // 5秒後にインタースティシャル広告を表示可能に(連続でインタースティシャル広告が表示されるのを防ぐ)
                                                                   Observable.Timer(TimeSpan.FromSeconds(5))
                                                                             .Subscribe(t =>
                                                                                        {
                                                                                            // Interstitials stay blocked for 5 s after a
                                                                                            // successful view; AddTo cancels the timer if this
                                                                                            // component is destroyed first.
                                                                                            AdManager.Instance.CanShowInterstital = true;
                                                                                        })
                                                                             .AddTo(this);

                                                                   // firebase用
                                                                   FirebaseManager.WatchAd("Museum", "Unlock");
                                                                   
                                                                   // 回数を3回にする
                                                                   GameManager.Storage.MuseumUnlockCount = GameManager.RewardUnlockMaxCount;
                                                                   // The refill sets the count to RewardUnlockMaxCount
                                                                   // rather than adding to it, and only the footer is
                                                                   // redrawn, not the rows.
                                                                   GameManager.Instance.SaveStorage();
                                                                   _txtFooter.text = $"条件を達成すると資料を解禁することができます（{GameManager.Storage.MuseumUnlockCount}/{GameManager.RewardUnlockMaxCount}）";
                                                                   
                                                                   // 表示
                                                                   var message =
                                                                       $"資料解禁数が増えました。（{GameManager.Storage.MuseumUnlockCount}/{GameManager.RewardUnlockMaxCount}）";

                                                                   Dialog.ShowAsObservable(_canvas, message, "はい")
                                                                         .Subscribe();
                                                               }, error => {
                                                                   // 失敗したらすぐにインタースティシャル広告を表示可能に
                                                                   AdManager.Instance.CanShowInterstital = true;
                                                               });
                          });
                }
                // 未達成
                else {
                    // Shown for an entry whose condition is unmet while credits remain; this
                    // dialog uses _dialogParent, unlike the prompts above, which use _canvas.
                    var message = $"-条件-\n{selectData.Conditions}";

                    Dialog.ShowAsObservable(_dialogParent, message, "OK")
                          .Subscribe();
                }
            });
        });
    }
}
