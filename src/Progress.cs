/*
 * Serializable per-chapter save record whose constructor copies its eight arguments into the
 * public fields in order.
 */
using System;

[Serializable]
public class Progress {

    public int ChapterNumber;
    public string ChapterName;
    public string ChapterTitle;
    public bool IsUnlock;
    public bool IsCompleted;
    /// <summary>
    /// Unlock treats a chapter with a non-empty DeadEndMessage as having a dead end, and sets this
    /// flag only for those.
    /// </summary>
    public bool IsDeadEnd;
    public string DeadEndMessage;
    public string Label;

    public Progress( int chapterNumber, string chapterName, string chapterTitle, bool isUnlock, bool isCompleted, bool isDeadEnd, string deadEndMessage, string label ) {
        this.ChapterNumber = chapterNumber;
        this.ChapterName = chapterName;
        this.ChapterTitle = chapterTitle;
        this.IsUnlock = isUnlock;
        this.IsCompleted = isCompleted;
        this.IsDeadEnd = isDeadEnd;
        this.DeadEndMessage = deadEndMessage;
        this.Label = label;
    }
}
