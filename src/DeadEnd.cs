/*
 * Builds the dead-end screen for DataManager.ChapterNumber. Start fills in the chapter label and
 * message, marks that chapter's progress as dead-ended and saves, then sets up the hint button.
 * The stored dead-end flag is what the chart screen counts toward achievement and checks for
 * special-chapter release.
 */
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using System;

public class DeadEnd : MonoBehaviour {
    [SerializeField]
    Text ChapterLabel;
    [SerializeField]
    Text Message;
    [SerializeField]
    Text ButtonLabel;
    [SerializeField]
    Button ButtonHint;
    [SerializeField]
    GameObject HintPanel;
    [SerializeField]
    HintManager HintManager;

	// Use this for initialization
	protected void Start () {
        MakeScreen();
        Unlock();
        MakeHint();
    }

    void MakeHint()
    {
        ButtonHint.gameObject.SetActive(true);
        // hintData のLevelから表示ラベルを更新
        Observable.Interval(TimeSpan.FromSeconds(0.25))
        .Select(_ => GameManager.Storage.HintDataList[DataManager.ChapterNumber].Level)
        .DistinctUntilChanged()
        .Subscribe(level =>
        {
            // The level is polled every 0.25 s through DistinctUntilChanged, so the label changes
            // only when the stored level changes, including changes made by other code after a
            // tap. Levels other than 0 to 2 keep the current text.
            switch (level)
            {
                case 0:
                    ButtonLabel.text = "ヒントを見る";
                    break;
                case 1:
                    ButtonLabel.text = "解答を見る";
                    break;
                case 2:
                    ButtonLabel.text = "解答を見る";
                    break;
            }
        })
        .AddTo(this);

        ButtonHint.OnClickAsObservable()
        .Subscribe(_ =>
        {
            HintManager.OnHintButton();
        })
        .AddTo(this);
    }

    void MakeScreen()
    {
        // progressにあるchapter名を取ってくる
        int number = DataManager.ChapterNumber;

        var data = GameManager.Storage.ProgressDataList.Find(p => p.ChapterNumber == number);
        // Chapters outside the normal, fox and labyrinth groups keep the label text set in the
        // scene.
        if (ChartManager.NormalChapters.Contains(number))
        {
            ChapterLabel.text = data.ChapterName;
        }
        else if (ChartManager.FoxChapters.Contains(number) || ChartManager.LabyrinthChapters.Contains(number))
        {
            ChapterLabel.text = "特別編";
        }

        Message.text = data.DeadEndMessage;
    }

    void Unlock()
    {
        // Revisiting a chapter sets the same flag again and still saves.
        GameManager.Storage.ProgressDataList.Find(p => p.ChapterNumber == DataManager.ChapterNumber).IsDeadEnd = true;
        GameManager.Instance.SaveStorage();
    }
}
