/*
 * Serializable root of the save data: chapter progress, hints, gallery entries and two counters.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class Storage {
    public List<Progress> ProgressDataList;
    public bool TutorialUnlock;
    public List<Hint> HintDataList; // ヒントのセーブデータリスト化
    public bool IsHintButtionActive; // ヒントボタンの表示状況
    public int PieceUnlockCount; // AD用
    public List<MuseumData> MuseumDataList; // ギャラリーデータリスト化
    public int MuseumUnlockCount; // AD用


    /// <summary>
    /// A new save starts with empty lists, both flags off, and both reward counters at
    /// GameManager.RewardUnlockMaxCount.
    /// </summary>
    public Storage() {
        this.ProgressDataList = new List<Progress>();
        this.TutorialUnlock = false;
        this.HintDataList = new List<Hint>();
        this.IsHintButtionActive = false;
        this.MuseumDataList = new List<MuseumData>();
        this.PieceUnlockCount = GameManager.RewardUnlockMaxCount;
        this.MuseumUnlockCount = GameManager.RewardUnlockMaxCount;
    }
}
