/*
 * Bridges scenario messages from the Utage engine to the game's own UI, save data and scene flow.
 * Awake starts engine loading with a retry dialog on failure and installs a per-frame input rule.
 * OnDoCommand dispatches each message by name to a handler, while OnWait tells the engine whether
 * that message should hold the scenario. Handlers record the ended chapter and whether it was a
 * dead end in _endedChapterNumber and _isDeadEnded. OnEndScenario reads those fields when the
 * scenario ends to choose which scene to fade to, and progress changes go through
 * GameManager.Storage and are saved with DataSave.
 */
using System;
using System.Collections;
using System.Linq;
using GoogleMobileAds;
using UniRx;
using UniRx.Triggers;
using Utage;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UtageRecieveMessage : MonoBehaviour
{

    public AdvEngine engine;
    [SerializeField] AdvEngineStarter _enginStarter;
    [SerializeField] UtageUguiTitle _title;
    [SerializeField] UtageUguiLoadWait _loadWait;
    // 入力欄
    [SerializeField] InputField _inputField;

    // 赤窓コンポーネント
    [SerializeField] RedWindow RedWindowComponent;
    // 章の始まり表示コンポーネント
    [SerializeField] ChapterStart ChapterStartComponent;
    // 場所名表示コンポーネント
    [SerializeField] LocationName LocationNameComponent;
    // シーン遷移コンポーネント
    [SerializeField] ChangeScene ChangeSceneComponent;
    // ヒントアイコンコンポーネント
    [SerializeField] HintIcon HintIconComponent;

    // 章の始まり表示 終了を待つかどうか
    bool IsWaitChapterStart = false;

    /// <summary>
    /// 終わった章
    /// </summary>
    int _endedChapterNumber;
    /// <summary>
    /// 終わったシナリオがバッドエンドかどうか
    /// </summary>
    bool _isDeadEnded = false;

    IObservable<Unit> _loadAsyncObservable;

    private void OnLoadFailed()
    {
        // Requires a GameObject named DialogCanvas in the scene, and the dialog is placed under
        // it.
        var targetCanvas = GameObject.Find("DialogCanvas").transform;
        Dialog.ShowAsObservable(targetCanvas, "ファイルのダウンロードに失敗しました\n電波状況をお確かめのうえ\nもう一度お試しください", "リトライ")
            .SelectMany(dialog => dialog.OnClickYesAsObservable)
            .Subscribe(_ => {
                // Passes OnLoadFailed again, so a retry that fails shows the same dialog again.
                _enginStarter.LoadEngineAsync(OnLoadFailed).ToObservable().Subscribe();
            });
    }

    void Awake()
    {
        // Tries the cached manifest first; the callback given to it starts LoadEngineAsync, which
        // uses OnLoadFailed as its failure path.
        _enginStarter.LoadEngineAsyncFromCacheManifest(() => {
            _enginStarter.LoadEngineAsync(OnLoadFailed).ToObservable().Subscribe();
        }).ToObservable().Subscribe();

        // 入力制御
        this.UpdateAsObservable()
            .Select(_ => engine.UiManager.IsInputTrigCustom)
            .Where(_ => !engine.UiManager.IsInputTrigCustom)
            .Subscribe(isWait => {
                // On each frame where the custom input flag is false, it is set back to true
                // unless the load-wait screen is active, so the flag stays off only during
                // loading.
                if (!engine.UiManager.IsInputTrigCustom
                    && !_loadWait.isActiveAndEnabled)
                {
                    engine.UiManager.IsInputTrigCustom = true;
                }
            });
    }

    void OnEnable()
    {
        // Paired with OnDisable so repeated enable cycles never register the listener twice.
        engine.ScenarioPlayer.onEndScenario.AddListener(OnEndScenario);
    }
    
    void OnDisable()
    {
        engine.ScenarioPlayer.onEndScenario.RemoveListener(OnEndScenario);
    }

    /// <summary>
    /// A dead end in chapter 8, and any chapter other than 0, 8, 15, 23 and 24 to 35, falls through
    /// every branch, and no scene is loaded here.
    /// </summary>
    void OnEndScenario(AdvScenarioPlayer player)
    {
        Debug.Log(_endedChapterNumber);

        // 章8をクリアした時タイトルにフェードで戻る
        if (_endedChapterNumber == 8 && !_isDeadEnded)
        {
            // The title loads when FadeIn completes, and FadeOut is concatenated so it starts only
            // after that load call.
            FadeManager.Instance.Transitioner.FadeIn(0.5f)
                .DoOnCompleted(() => {
                    SceneManager.LoadScene("title");
                })
                .Concat(FadeManager.Instance.Transitioner.FadeOut(0.5f))
                .Subscribe();
        }
        // チュートリアルとチャプター５の終わりは現在クリアの譜面にフェードで戻る
        else if (_endedChapterNumber == 0 || (24 <= _endedChapterNumber && _endedChapterNumber <= 35))
        {
            // Loads title alone and then adds chart_New on top of it; for example, chapter 30 ends
            // with both scenes open.
            FadeManager.Instance.Transitioner.FadeIn(0.5f)
                .DoOnCompleted(() => {
                    SceneManager.LoadScene("title");
                    SceneManager.LoadScene("chart_New", LoadSceneMode.Additive);
                })
                .Concat(FadeManager.Instance.Transitioner.FadeOut(0.5f))
                .Subscribe();
        }
        // 謎解きの終わり
        else if (_endedChapterNumber == 15 || _endedChapterNumber == 23)
        {
            // Chapters 15 and 23 return to title without chart_New.
            FadeManager.Instance.Transitioner.FadeIn(0.5f)
                .DoOnCompleted(() => {
                    SceneManager.LoadScene("title");
                })
                .Concat(FadeManager.Instance.Transitioner.FadeOut(0.5f))
                .Subscribe();
        }
    }

    void OnDoCommand(AdvCommandSendMessage command)
    {
        // Names are matched case-sensitively, so the scenario must send InputFileld with that
        // exact spelling; unknown names are only logged.
        switch (command.Name)
        {
            case "DebugLog":
                DebugLog(command);
                break;
            case "RedWindow":
                ChangeRedWindow();
                break;
            case "NormalWindow":
                ChangeNormalWindow();
                break;
            case "Answer":
                Answer(command);
                break;
            case "ChapterStart":
                // Runs as a coroutine so the chapter intro can span several frames while
                // IsWaitChapterStart tells OnWait to hold the scenario.
                StartCoroutine(ChapterStart(command));
                break;
            case "LocationName":
                LocationName(command);
                break;
            case "HideLocation":
                HideLocation();
                break;
            case "ChangeScene":
                ChangeScene(command);
                break;

            case "DeadEnd":
                DeadEndScene(command);
                break;
            case "Completed":
                ChapterCompleted(command);
                break;
            case "TutorialCompleted":
                TutorialCompleted(command);
                break;

            case "HintIcon":
                HintIconSwitch(command);
                break;

            case "Chapter":
                Chapter(command);
                break;

            case "NoDeadend":
                NoDeadend(command);
                break;

            case "InputFileld":
                InputFileld(command);
                break;

            case "EndRoll":
                OpenEndRoll(command);
                break;

            default:
                Debug.Log("Unknown Message:" + command.Name);
                break;   
        }
    }

    /// <summary>
    /// Sets whether the sending command holds the scenario. InputFileld leaves IsWait untouched so
    /// that only its edit handler releases it, ChapterStart mirrors IsWaitChapterStart, and every
    /// other name is released at once.
    /// </summary>
    void OnWait(AdvCommandSendMessage command)
    {
        switch (command.Name)
        {
            case "InputFileld":
                break;
            case "ChapterStart":
                command.IsWait = IsWaitChapterStart;
                break;
            default:
                command.IsWait = false;
                break;
        }
    }

    void DebugLog(AdvCommandSendMessage command)
    {
        // Arg2 carries the text to log.
        Debug.Log(command.Arg2);
    }

    void InputFileld(AdvCommandSendMessage command)
    {
        _inputField.gameObject.SetActive(true);

        // The command keeps waiting until editing ends.
        UnityAction<string> onEndEdit = null;
        // The delegate is declared as null first so the lambda can refer to itself and remove its
        // own listener, which makes a single end of editing complete the command once.
        onEndEdit = text =>
        {
            // Unsubscribing first keeps a later edit from writing the parameter again for this
            // finished command.
            _inputField.onEndEdit.RemoveListener(onEndEdit);
            OnEndEditInputField(command.Arg2, text);
            _inputField.gameObject.SetActive(false);
            // IsWait is cleared last, so the scenario resumes only after the parameter is set and
            // the field is hidden.
            command.IsWait = false;
        };
        _inputField.onEndEdit.AddListener(onEndEdit);
    }

    void OnEndEditInputField(string paramName, string text)
    {
        // Arg2 names the scenario parameter. If TrySetParameter fails, for example because the
        // name is unknown, an error is logged and the text is dropped.
        if (!engine.Param.TrySetParameter(paramName, text))
        {
            Debug.LogError(paramName + "is not found");
        }
    }

    void ChangeRedWindow()
    {
        RedWindowComponent.ChangeRedWindow();
    }

    void ChangeNormalWindow()
    {
        RedWindowComponent.ChangeNormalWindow();
    }

    void Answer(AdvCommandSendMessage command)
    {
        RedWindowComponent.Answer(command);
    }
    
    IEnumerator ChapterStart(AdvCommandSendMessage command)
    {
        // The flag is reset before parsing, so a non-numeric Arg2 makes int.Parse throw with the
        // flag already cleared and ChapterNumber unchanged.
        DataManager.IsChecked = false;

        DataManager.ChapterNumber = int.Parse(command.Arg2);

        // 開始を記録
        var progress = GameManager.Storage.ProgressDataList.Find(p => p.ChapterNumber == DataManager.ChapterNumber);
        // The start event goes to FirebaseManager only for chapters that have a progress entry.
        if (progress != null)
        {
            FirebaseManager.StartChapter(progress.ChapterNumber, progress.ChapterTitle);
        }

        // Set before the first yield so the wait is already reported while Show runs.
        IsWaitChapterStart = true;
        // The title UI opens only when the load-wait screen is not active.
        if (!_loadWait.isActiveAndEnabled)
        {
            _title.Open();
        }
        yield return StartCoroutine(ChapterStartComponent.Show(DataManager.ChapterNumber));
        // Cleared once Show finishes, which ends the hold that OnWait reports.
        IsWaitChapterStart = false;

    }

    void LocationName(AdvCommandSendMessage command)
    {
        LocationNameComponent.Change(command.Arg2);
    }

    void HideLocation()
    {
        LocationNameComponent.Hide();
    }

    void ChangeScene(AdvCommandSendMessage command)
    {
        ChangeSceneComponent.ChangeSceneName(command.Arg2);
    }

    void DeadEndScene(AdvCommandSendMessage command)
    {
        // int.Parse throws when Arg2 is not an integer, before any state changes.
        int chapterNumber = int.Parse(command.Arg2);
        _endedChapterNumber = chapterNumber;
        // Marking the dead end stops OnEndScenario's chapter 8 title return.
        _isDeadEnded = true;
        // デッドエンド画面に章を渡す
        DataManager.ChapterNumber = chapterNumber;
        // The deadend scene loads at once, with no fade, and reads ChapterNumber.
        SceneManager.LoadScene("deadend");
    }

    void ChapterCompleted(AdvCommandSendMessage command)
    {
        int chapterNumber = int.Parse(command.Arg2);
        _endedChapterNumber = chapterNumber;
        _isDeadEnded = false;
        var progress = GameManager.Storage.ProgressDataList.Find(p => p.ChapterNumber == chapterNumber);

        // A chapter with a progress entry is marked complete. When no entry matches and the number
        // is -1, the tutorial is unlocked instead.
        if (progress != null)
        {
            progress.IsCompleted = true;
            DataManager.IsChecked = false;
            
            // 完了を記録
            FirebaseManager.EndChapter(progress.ChapterNumber, progress.ChapterTitle);
        }
        else if (chapterNumber == -1)
        {
            // チュートリアルクリア記録
            GameManager.Storage.TutorialUnlock = true;

            // 完了を記録
            FirebaseManager.EndChapter(-1, "チュートリアル");
        }

        // Unlocks the next chapter unless this one is in PieceChapters or the list is too short.
        // With 10 entries, completing chapter 8 looks up chapter 9 because 10 > 9, but chapter 9
        // stops because 10 > 10 is false; completing -1 looks up chapter 0.
        if (!ChartManager.PieceChapters.Contains(chapterNumber) && GameManager.Storage.ProgressDataList.Count > chapterNumber + 1)
        {
            var nextProgress = GameManager.Storage.ProgressDataList.Find(p => p.ChapterNumber == chapterNumber + 1);
            // The first labyrinth chapter is never unlocked here, and LabyrinthChapters must be
            // non-empty or First throws.
            if (nextProgress != null && ChartManager.LabyrinthChapters.ToList().First() != nextProgress.ChapterNumber)
            {
                nextProgress.IsUnlock = true;               
            }
        }

        // Saves every time, even when no entry changed.
        GameManager.Instance.DataSave();
    }

    void TutorialCompleted(AdvCommandSendMessage command)
    {
        var sceneName = command.Arg2;

        // The unlock and the save always happen. The scene change follows only when the tutorial
        // was opened from the tutorial button, and clearing that flag makes it happen once.
        GameManager.Storage.TutorialUnlock = true;

        GameManager.Instance.DataSave();

        if (DataManager.IsTutorialButton)
        {
            DataManager.IsTutorialButton = false;

            FadeManager.Instance.Transitioner.FadeIn(0.5f)
                .DoOnCompleted(() => {
                    SceneManager.LoadScene(sceneName);
                })
                .Concat(FadeManager.Instance.Transitioner.FadeOut(0.5f))
                .Subscribe();
        }
    }

    void HintIconSwitch(AdvCommandSendMessage command)
    {
        var arg = command.Arg2;

        // Matching ignores case. Values other than true or false change nothing, and a null Arg2
        // throws.
        if (arg.ToLower() == "true")
        {
            HintIconComponent.Show();
        }
        if (arg.ToLower() == "false")
        {
            HintIconComponent.Hide();
        }
    }

    void Chapter(AdvCommandSendMessage command)
    {
        // Sets the chapter number without analytics, intro or waiting.
        DataManager.ChapterNumber = int.Parse(command.Arg2);
    }

    void NoDeadend(AdvCommandSendMessage command)
    {
        // Uses the HintIcon on this GameObject, not HintIconComponent: true hides it and sets
        // NoDeadend, false shows it and clears NoDeadend.
        var hintIcon = GetComponent<HintIcon>();
        switch (command.Arg2.ToLower())
        {
            case "true":
                hintIcon.Hide();
                DataManager.NoDeadend = true;
                break;
            case "false":
                hintIcon.Show();
                DataManager.NoDeadend = false;
                break;
            default:
                Debug.Log("NoDeadend Error.");
                break;
        }
    }

    void OpenEndRoll(AdvCommandSendMessage command)
    {
        // Added on top of the scenes already open, without a fade.
        SceneManager.LoadScene("EndRoll", LoadSceneMode.Additive);
    }
}
