/*
 * Serializable record of one chapter's hint text, its answer, and how far the player has revealed
 * them, where Level 0 means nothing has been seen yet.
 */
using System;

[Serializable]
public class Hint {
    public string ChapterName;
    public string Hint1;
    public string Answer;
    public int Level;

    public Hint(string chapterName, string hint1, string answer, int level) {
        ChapterName = chapterName;
        Hint1       = hint1;
        Answer      = answer;
        Level       = level;
    }
}
