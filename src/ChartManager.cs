/*
 * Runs the chapter-select screen: tab toggles switch content panels and show an achievement rate,
 * and chapter buttons start or unlock scenarios. LoadContents unlocks chapters 10 and 16 once
 * their conditions hold. It then gives each EventChart the progress entry at the same position in
 * GameManager.Storage.ProgressDataList and routes its clicks to ChapterSelected. ChapterSelected
 * spends an unlock token on a locked special chapter whose release rule holds, offers a reward
 * video that refills tokens when none remain, and for unlocked chapters may offer a video that
 * starts the correct route. Each change to storage is followed by SaveStorage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class ChartManager : MonoBehaviour
{
    #region 定数
    /// <summary>
    /// One release rule for a locked special chapter: ChapterNumber names the chapter, and
    /// DeadEndChapterNumber names the chapter whose dead end must have been reached, with 0 meaning
    /// all normal chapters must be completed instead.
    /// </summary>
    internal class PieceReleaseCondition
    {
        public int ChapterNumber;
        public int DeadEndChapterNumber;
        public PieceReleaseCondition(int chapterNumber, int deadEndChapterNumber)
        {
            ChapterNumber = chapterNumber;
            DeadEndChapterNumber = deadEndChapterNumber;
        }
        
        /// <summary>
        /// A zero DeadEndChapterNumber selects the normal-clear rule in ChapterSelected, so chapter
        /// 0 can never serve as a dead-end requirement.
        /// </summary>
        public bool IsClearCondition()
        {
            return DeadEndChapterNumber == 0;
        }
    }

    /// <summary>
    /// Every entry in PieceChapters needs a row here: ChapterSelected unlocks only the chapters
    /// listed.
    /// </summary>
    internal static readonly List<PieceReleaseCondition> PieceReleaseConditions = new List<PieceReleaseCondition>()
    {
        new PieceReleaseCondition(24,1), //特別編１
        new PieceReleaseCondition(25,1), //特別編２
        new PieceReleaseCondition(26,2), //特別編３
        new PieceReleaseCondition(27,3), //特別編４
        new PieceReleaseCondition(28,4), //特別編５
        new PieceReleaseCondition(29,5), //特別編６
        new PieceReleaseCondition(30,6), //特別編７
        new PieceReleaseCondition(31,7), //特別編８
        new PieceReleaseCondition(32,0), //特別編９
        new PieceReleaseCondition(33,0), //特別編１０
        new PieceReleaseCondition(34,0), //特別編１１
        new PieceReleaseCondition(35,0)  //特別編１２
    };
    public static int[] FreeChapters = { 0, 10, 11, 16 };
    /// <summary>
    /// These chapter-number groups are tested with Contains by ChapterSelected, the tab totals and
    /// DeadEnd. IsNormalCleared, IsPieceCleared and IsFoxCleared write the same ranges as literal
    /// bounds, so a change here has to be mirrored there.
    /// </summary>
    public static int[] NormalChapters = { 0, 1, 2, 3, 4, 5, 6, 7, 8 };
    public static int[] PieceChapters = { 24, 25, 26, 27, 28, 29, 30, 31, 32, 33, 34, 35 };
    public static int[] FoxChapters = { 10, 11, 12, 13, 14, 15 };
    public static int[] LabyrinthChapters = { 16, 17, 18, 19 };

    /// <summary>
    /// タイトルの文字色
    /// </summary>
    public static readonly Color TitleColor = new Color(0.8018868f, 0.03404235f, 0.03404235f, 1f);
    #endregion

    /// <summary>
    /// 通常編がすべて通過済みか
    /// </summary>
    public static bool IsNormalCleared
    {
        get
        {
            // Counts unfinished chapters numbered 8 or below; with no such entries the result is
            // true, including when the list is empty.
            return GameManager.Storage.ProgressDataList.FindAll(p => p.ChapterNumber <= 8 && !p.IsCompleted).Count == 0;
        }
    }
    /// <summary>
    /// 特別編１２すべて通過済みか
    /// </summary>
    bool IsPieceCleared
    {
        get
        {
            return GameManager.Storage.ProgressDataList.FindAll(p => 24 <= p.ChapterNumber && p.ChapterNumber <= 35 && !p.IsCompleted).Count == 0;
        }
    }
    /// <summary>
    /// 特別編おきつねさますべて通過済みか
    /// </summary>
    bool IsFoxCleared
    {
        get
        {
            return GameManager.Storage.ProgressDataList.FindAll(p => 10 <= p.ChapterNumber && p.ChapterNumber <= 15 && !p.IsCompleted).Count == 0;
        }
    }

    #region SerializeField
    [SerializeField]
    private AudioSource _audioSource;
    [SerializeField]
    private AudioClip _tabChangeClip;
    /// <summary>
    /// 通常編のナンバリング
    /// </summary>
    [SerializeField]
    private GameObject[] MainChapter;
    /// <summary>
    /// 疑似編のナンバリング
    /// </summary>
    [SerializeField]
    private GameObject[] PiceChapter;
    /// <summary>
    /// 特別編のナンバリング
    /// SpecialChapterの 0番目は特別編１、1番目は特別編２
    /// </summary>
    [SerializeField]
    private GameObject[] SpecialChapter;
    [SerializeField]
    private Transform _canvas;
    [SerializeField]
    List<Toggle> _toggleList;
    [SerializeField]
    List<ScrollRect> _contentsList;
    [SerializeField]
    private Text _txtFooter;
    [SerializeField]
    private Text _txtSPHeader1Title;
    [SerializeField]
    private Text _txtSPHeader1Condition;
    [SerializeField]
    private Text _txtSPHeader2Title;
    [SerializeField]
    private Text _txtSPHeader2Condition;
    [SerializeField]
    private Text _txtAchievement;
    #endregion
    protected void Start()
    {
        // タブ切り替えの処理
        _toggleList.ToObservable()
        .SelectMany(toggle =>
        toggle.OnValueChangedAsObservable()
        .Do(isOn => { toggle.interactable = !isOn; })
        .Where(isOn => isOn)
        .Do(isOn =>
        {
            // Runs only when a toggle turns on. The earlier Do has already made the selected
            // toggle non-interactive, so tapping it again cannot switch it off, and has made the
            // others interactive. UniRx emits each toggle's current value on subscribe, so the tab
            // that starts on is set up here too.
            _audioSource.PlayOneShot(_tabChangeClip);
            // Toggles and panels are matched by position: the toggle at index n shows only the
            // ScrollRect at index n.
            int index = _toggleList.IndexOf(toggle);
            _contentsList.ForEach(c => c.gameObject.SetActive(_contentsList.IndexOf(c) == index));
            List<Progress> list;
            int total = 0, num = 0, deadEnd = 0;
            // Index 0 is the normal tab, 1 the special tab, and 2 the fox and labyrinth tab; any
            // other index leaves the counts at zero.
            switch (index){
                case 0:
                    list = GameManager.Storage.ProgressDataList.FindAll(p => NormalChapters.Contains(p.ChapterNumber));
                    total += list.Count;
                    // A normal chapter with a dead-end message counts twice, once for completion
                    // and once for its dead end. For example, 9 chapters with 8 messages give
                    // total 17, and 5 completed plus 3 dead ends show 8/17, about 47%.
                    total += list.FindAll(p => !string.IsNullOrEmpty(p.DeadEndMessage)).Count;
                    num = list.FindAll(p => p.IsCompleted).Count;
                    deadEnd = list.FindAll(p => p.IsDeadEnd).Count;
                    _txtFooter.text = "１チャプターにつき１度しかチェックできません";
                    break;
                case 1:
                    list = GameManager.Storage.ProgressDataList.FindAll(p => PieceChapters.Contains(p.ChapterNumber));
                    total += list.Count;
                    num = list.FindAll(p => p.IsCompleted).Count;
                    // RewardUnlockMaxCount is the token maximum that the reward handler restores.
                    _txtFooter.text = $"条件を達成するとシナリオを解禁することができます（{GameManager.Storage.PieceUnlockCount}/{GameManager.RewardUnlockMaxCount}）";
                    break;
                case 2:
                    list = GameManager.Storage.ProgressDataList.FindAll(p => FoxChapters.Contains(p.ChapterNumber) || LabyrinthChapters.Contains(p.ChapterNumber));
                    total += list.Count;
                    num = list.FindAll(p => p.IsCompleted).Count;
                    _txtFooter.text = "奇憶編その２は特別ルールになっています";
                    break;
            }
            // Percent format with no decimals; on the special and fox tabs deadEnd stays 0, so
            // only completions count.
            _txtAchievement.text = $"達成率:{(num + deadEnd) / (float)total :p0}";
        }))
        .Subscribe()
        .AddTo(this);
        LoadContents();
    }
    /// <summary>
    /// コンテンツ生成
    /// データ駆動（ProgreListとChartManagerからコンテンツとContentsを生成）
    /// </summary>
    public void LoadContents()
    {
        // Header 1 reveals the fox chapters once every normal chapter is completed, and the
        // condition text shows only until then.
        _txtSPHeader1Title.text = IsNormalCleared ? "おきつねさま" : "？？？？？？？";
        _txtSPHeader1Title.color = IsNormalCleared ? Color.white : TitleColor;
        _txtSPHeader1Condition.enabled = !IsNormalCleared;
        if(IsNormalCleared)
        {
            // Chapter 10 is unlocked and saved once; later loads find the flag already set and
            // skip the save.
            if(!GameManager.Storage.ProgressDataList.Find(p => p.ChapterNumber == 10).IsUnlock)
            {
                GameManager.Storage.ProgressDataList.Find(p => p.ChapterNumber == 10).IsUnlock = true;
                GameManager.Instance.SaveStorage();
            }
        }

        // Header 2 and chapter 16 require the normal, special and fox groups to be fully
        // completed.
        var isCondition2Clear = IsNormalCleared && IsPieceCleared && IsFoxCleared;
        _txtSPHeader2Title.text = isCondition2Clear ? "奇憶の迷路" : "？？？？？？？";
        _txtSPHeader2Title.color = isCondition2Clear ? Color.white : TitleColor;
        _txtSPHeader2Condition.enabled = !isCondition2Clear;

        if (isCondition2Clear)
        {
            if (!GameManager.Storage.ProgressDataList.Find(p => p.ChapterNumber == 16).IsUnlock)
            {
                GameManager.Storage.ProgressDataList.Find(p => p.ChapterNumber == 16).IsUnlock = true;
                GameManager.Instance.SaveStorage();
            }
        }

        // 通常編、疑似編、特別編の全EventChartのリストを作る
        var chapters = new List<GameObject>();
        // The order Main, Special, Pice must match the order of ProgressDataList, because the
        // position in this combined list, not a chapter number, selects the progress entry.
        chapters.AddRange(MainChapter);
        chapters.AddRange(SpecialChapter);
        chapters.AddRange(PiceChapter);

        // chaptersのEventChartにそれぞれprogressDataをもたせる
        chapters.ForEach(chapter =>
        {
            // Null slots are skipped but still take a position, so the entries after them keep
            // their indexes.
            if (chapter != null)
            {
                int i = chapters.IndexOf(chapter);
                var data = GameManager.Storage.ProgressDataList[i];
                var chart = chapter.GetComponent<EventChart>();
                // SetValueAndForceNotify pushes the entry even when it equals the current value,
                // so the chart is notified on every load.
                chart.ChapterData.SetValueAndForceNotify(data);
                chart.OnClickButtonAsObservable.Subscribe(ChapterSelected);
            }
        });
    }
    
    /// <summary>
    /// シナリオ開始前に現在のシナリオ中断の確認を挟む
    /// </summary>
    /// <param name="onStart"></param>
    void CheckNewScenarioStart(System.Action onStart)
    {
        // When no Utage AdvEngine is found, onStart runs at once; otherwise it runs only after Yes
        // in the confirmation dialog, and No does nothing.
        if (GameObject.FindObjectOfType<Utage.AdvEngine>() == null)
        {
            onStart();
            return;
        }
        Dialog.ShowAsObservable(_canvas, "今のシナリオを中断して\nこのシナリオをプレイしますか？", "はい", "いいえ")
            .SelectMany(dialog => dialog.OnClickYesAsObservable)
            .Subscribe(_ => onStart());
    }
    /// <summary>
    /// Handles a chapter tap; the unlock flag is read from the storage entry with the same chapter
    /// number, not from the passed data object.
    /// </summary>
    void ChapterSelected(Progress data)
    {
        // 解禁されていないか
        if (!GameManager.Storage.ProgressDataList.Find(p => p.ChapterNumber == data.ChapterNumber).IsUnlock)
        {
            var pieceCondition = PieceReleaseConditions.Find(c => c.ChapterNumber == data.ChapterNumber);
            // 特別編のほかに解禁できるチャプターはない
            if (pieceCondition == null)
            {
                return;
            }
            // 解禁条件を満たしているか
            int checkChapter = pieceCondition.DeadEndChapterNumber;
            // For example, chapter 26 has (26,2) and becomes releasable once chapter 2's IsDeadEnd
            // is set, while chapter 32 has (32,0) and needs IsNormalCleared.
            var isReleasable = (!pieceCondition.IsClearCondition() && GameManager.Storage.ProgressDataList.Find(p => p.ChapterNumber == checkChapter).IsDeadEnd) || (pieceCondition.IsClearCondition() && IsNormalCleared);
            // 解禁可能ならピース解禁
            if (PieceChapters.Contains(data.ChapterNumber) && isReleasable && 0 < GameManager.Storage.PieceUnlockCount)
            {
                // Unlocking spends one token from PieceUnlockCount, and the scenario then starts
                // directly, without the CheckNewScenarioStart confirmation.
                var title = $"このシナリオを解禁してプレイしますか？（{GameManager.Storage.PieceUnlockCount}/{GameManager.RewardUnlockMaxCount}）";
                Dialog.ShowAsObservable(_canvas, title, "はい", "いいえ")
                .SelectMany(dialog => dialog.OnClickYesAsObservable)
                .Subscribe(_ =>
                {
                    GameManager.Storage.ProgressDataList.Find(p => p.ChapterNumber == data.ChapterNumber).IsUnlock = true;
                    GameManager.Storage.PieceUnlockCount--;
                    GameManager.Instance.SaveStorage();
                    // Firebase 特別編開始
                    FirebaseManager.WatchAd("Chart", "ChapterStart");
                    GameManager.Instance.CallScenario(CallScenario.Mode.StartLabel, data.Label);
                });
            }
            else if (GameManager.Storage.PieceUnlockCount <= 0)
            {

                // Reached whenever no tokens remain, whether or not the release rule holds; when
                // tokens remain but the rule fails, neither branch runs and the tap does nothing.
                var title = "動画を見てシナリオ解禁数を増やしますか？";
                Dialog.ShowAsObservable(_canvas, title, "はい", "いいえ")
                .SelectMany(dialog => dialog.OnClickYesAsObservable)
                .Subscribe(_ =>
                {
                    // Interstitial ads are held off while the reward video plays and are allowed
                    // again 5 seconds after it finishes, or at once if it fails.
                    AdManager.Instance.CanShowInterstital = false;
                    AdManager.Instance.GoogleAds.RewardVideo.ShowRewardMovieAsObservable()
                    .DoOnError(error =>
                    {
                        // Error messages other than the three listed leave the dialog text empty.
                        var message = string.Empty;
                        switch (error.Message)
                        {
                            case "FailedToReceiveAd":
                            case "IsNotLoadedRewardMovie":
                                message = "広告準備中です\nもう一度お試しください";
                                break;
                            case "NetworkNotReachable":
                                message = "電波状況をお確かめください";
                                break;
                        }
                        
                        Dialog.ShowAsObservable(_canvas, message, "OK").Subscribe();
                    })
                    .Subscribe(__ =>
                    {
                        Observable.Timer(TimeSpan.FromSeconds(5))
                        .Subscribe(t => 
                        {
                            AdManager.Instance.CanShowInterstital = true;
                        }).AddTo(this);
                        // Firebase シナリオ解禁数増加
                        FirebaseManager.WatchAd("Chart", "PieceUnlock");
                        // Sets the count to RewardUnlockMaxCount rather than adding to it, so one
                        // video always restores the full number.
                        GameManager.Storage.PieceUnlockCount = GameManager.RewardUnlockMaxCount;
                        GameManager.Instance.SaveStorage();
                        // Updates the special-tab footer, which Start wrote when the tab opened,
                        // to the new count.
                        _txtFooter.text = $"条件を達成するとシナリオを解禁することができます（{GameManager.Storage.PieceUnlockCount}/{GameManager.RewardUnlockMaxCount}）";
                        var message = $"シナリオ解禁数が増えました。（{GameManager.Storage.PieceUnlockCount}/{GameManager.RewardUnlockMaxCount}）";
                        Dialog.ShowAsObservable(_canvas, message, "はい").Subscribe();
                    }, error => AdManager.Instance.CanShowInterstital = true);
                });
            }
        }
        else //  解禁済みならシナリオはじめから
        {
            // ヒントの表示
            Hint hint = null;
            // Only normal and fox chapters get a hint, and HintDataList is indexed by chapter
            // number, so its positions must line up with chapter numbers.
            if (NormalChapters.Contains(data.ChapterNumber) || FoxChapters.Contains(data.ChapterNumber))
            {
                hint = GameManager.Storage.HintDataList[data.ChapterNumber];
            }

            // The video offer appears only for a chapter whose dead end was reached, that is not
            // completed, and whose hint level is 2.
            var isMakePanel = !data.IsCompleted && data.IsDeadEnd && hint != null && hint.Level == 2;

            if (isMakePanel)
            {
                // The interrupt check comes first; No in the video dialog leads to a second
                // dialog, and Yes there starts from the beginning.
                CheckNewScenarioStart(() => {
                    var title = "動画を見ると正解ルートから開始することができます。見ますか？";
                    Dialog.ShowAsObservable(_canvas, title, "はい", "いいえ")
                    .Subscribe(dialog => 
                    {
                        dialog.OnClickNoAsObservable.Subscribe(_ =>
                        {
                            title = "シナリオのはじめから開始しますか？";
                            Dialog.ShowAsObservable(_canvas, title, "はい", "いいえ")
                            .Subscribe(dialog2 =>
                            {
                                dialog2.OnClickYesAsObservable.Subscribe(_2 =>
                                {
                                    GameManager.Instance.CallScenario(CallScenario.Mode.StartLabel, data.Label);
                                });
                            });
                        });
                        dialog.OnClickYesAsObservable.Subscribe(_ =>
                        {
                            AdManager.Instance.CanShowInterstital = false;
                            AdManager.Instance.GoogleAds.RewardVideo.ShowRewardMovieAsObservable()
                            .DoOnError((error) =>
                            {
                                var message = string.Empty;
                                switch (error.Message)
                                {
                                    case "FailedToReceiveAd":
                                    case "IsNotLoadedRewardMovie":
                                        message = "広告準備中です\nもう一度お試しください";
                                        break;
                                    case "NetworkNotReachable":
                                        message = "電波状況をお確かめください";
                                        break;
                                }

                                Dialog.ShowAsObservable(_canvas, message, "OK").Subscribe();
                            })
                            .Subscribe(__ =>
                            {
                                Observable.Timer(TimeSpan.FromSeconds(5))
                                .Subscribe(t =>
                                {
                                    AdManager.Instance.CanShowInterstital = true;
                                }).AddTo(this);
                                // Firebase 正解ルート開始
                                FirebaseManager.WatchAd("Chart", "TrueChapterStart");

                                // The label is always set here, because isMakePanel needs a hint
                                // and only normal and fox chapters get one. Chapter 3 gives "3正解";
                                // fox chapter 12 is index 2 in FoxChapters, giving "*特別編3正解ルート".
                                string label = string.Empty;
                                if (NormalChapters.Contains(data.ChapterNumber))
                                {
                                    label = $"{data.ChapterNumber}正解";
                                }
                                else if (FoxChapters.Contains(data.ChapterNumber))
                                {
                                    var i = FoxChapters.ToList().IndexOf(data.ChapterNumber) + 1;
                                    label = $"*特別編{i}正解ルート";
                                }
                                GameManager.Instance.CallScenario(CallScenario.Mode.StartLabel, label);
                            }, error => AdManager.Instance.CanShowInterstital = true);
                        });
                    });
                });
            }
            else
            {
                // Unlocked chapters without the video offer start from data.Label after the
                // interrupt check.
                CheckNewScenarioStart(() => {
                    // Firebase シナリオ開始
                    FirebaseManager.WatchAd("Chart", "ChapterStart");
                    GameManager.Instance.CallScenario(CallScenario.Mode.StartLabel, data.Label);
                });
            }
        }
    }
}
