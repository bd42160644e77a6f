/*
 * Singleton that owns the player's saved Storage and starts the game scene for a scenario. On
 * first launch it builds Storage from CSV master data in Resources and saves it as JSON in
 * PlayerPrefs. Later launches read that JSON back. CallScenario puts the mode and label into
 * DataManager statics. A coroutine then fades, loads the game scene and waits until the
 * sceneLoaded callback fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GoogleMobileAds;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : SingletonMonoBehaviour<GameManager>
{
    public const int RewardUnlockMaxCount = 3;
    /// <summary>
    /// This static shortcut goes through Instance, so the singleton must already exist.
    /// </summary>
    public static Storage Storage { get { return Instance._storage; } }

    [SerializeField]
    private Storage _storage = null;

    private bool IsSceneLoaded = false;

    /// <summary>
    /// Starts again from an empty Storage. Whether it is refilled from CSV or from saved JSON
    /// depends on the first-launch flag. Unity also calls a method named Reset in the editor when
    /// the component is reset.
    /// </summary>
    public void Reset()
    {
        _storage = new Storage();
        LoadStorage();
    }

    protected void Start()
    {
        _storage = new Storage();

        // The sceneLoaded hook is subscribed after loading, and CallScenarioCoroutine waits on the
        // flag that OnSceneLoaded sets.
        LoadStorage();

        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    protected void Update()
    {
    }

    /// <summary>
    /// The shared call data is set before the scene loads, so the game scene can read it
    /// afterwards. IsChecked is cleared on every call.
    /// </summary>
    public void CallScenario(CallScenario.Mode mode, string label = null)
    {
        // 初期化
        DataManager.IsChecked = false;
        DataManager.CallMode = mode;
        DataManager.CallLabel = label;

        StartCoroutine(CallScenarioCoroutine());
    }

    private IEnumerator CallScenarioCoroutine()
    {
        // 初期化
        IsSceneLoaded = false;

        FadeManager.Instance.Transitioner.FadeIn(0.5f).DoOnCompleted(() =>
        {
            SceneManager.LoadScene(GameSettings.GameSceneName);
        }).Concat(FadeManager.Instance.Transitioner.FadeOut(0.5f)).Subscribe();

        // シーンがロード完了状態になるまで待つ
        yield return new WaitUntil(() => IsSceneLoaded);
    }

    private void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene, LoadSceneMode mode)
    {
        IsSceneLoaded = true;
    }

    public void DataSave()
    {
        //外部保存
        SaveStorage();
    }

    public void LoadStorage()
    {
        // 初回起動
        if (PlayerPrefs.GetInt("IsInitialPlay", 1) == 1)
        {
            InitialLoadStorage();
            InitialHintStorage();
            PlayerPrefs.SetInt("IsInitialPlay", 0);
            PlayerPrefs.Save();
        }

        else
        {
            ContinueLoadStorage();
        }
    }

    private void InitialLoadStorage() {
        // Each CSV row becomes one Progress. Column 0 is parsed as the chapter number, columns 1
        // to 4 are passed as strings, and the three flags start false.
        var progressChart = CSVReader.ParseCSV((Resources.Load("CSV/ChapterDataMaster") as TextAsset).text);
        foreach (var data in progressChart) {
            Storage.ProgressDataList.Add(new Progress(
                                             int.Parse(data[0]), data[1], data[2], false, false, false, data[3], data[4]));
        }

        // 初期開放チャプター
        Storage.ProgressDataList[0].IsUnlock = true;

        var museumChart = CSVReader.ParseCSV((Resources.Load("CSV/MuseumDataMaster") as TextAsset).text);
        foreach (var data in museumChart) {
            Storage.MuseumDataList.Add(new MuseumData(
                                           int.Parse(data[0]), int.Parse(data[1]), int.Parse(data[2]), data[3], data[4], data[5]));
        }

        SaveStorage();
    }

    private void ContinueLoadStorage()
    {
        // Replaces the whole Storage object with the deserialized one, dropping the empty Storage
        // made in Start.
        _storage = JsonUtility.FromJson<Storage>(PlayerPrefs.GetString("StorageData"));
    }

    public void SaveStorage()
    {
        var json = JsonUtility.ToJson(Storage);
        PlayerPrefs.SetString("StorageData", json);
        PlayerPrefs.Save();
        Debug.Log(json);
    }

    private void InitialHintStorage()
    {
        var container = CSVReader.ParseCSV((Resources.Load("CSV/HintDataMaster") as TextAsset).text);
        foreach (var data in container)
        {
            // Every hint starts at level 0. The video offer on the dead-end screen appears only at
            // level 2.
            Storage.HintDataList.Add(new Hint(data[0], data[1], data[2], 0));
        }

        SaveStorage();
    }
}
