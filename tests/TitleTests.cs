/*
 * Covers the title scene: the logo shown only on the first title, and the reset button reseeding
 * the save. It also covers the unlock debug dialogs, closing the chart, returning after the end
 * roll, and the chart's story toggle and URL button.
 */
using UnityEngine;
using Xunit;

public class TitleTests
{
    [Fact]
    public void TheLogoShowsOnTheFirstTitleOnlyAndATapGoesOn()
    {
        using var session = new Session();
        var first = session.Show();
        Assert.Contains("LogoCanvas/Logo [logo]", first);
        Assert.DoesNotContain("LogoAnimation", first);
        // A bare tap with no target dismisses the logo and reveals the title.
        var again = session.Run("tap", "show");
        Assert.DoesNotContain("LogoCanvas", again);
        Assert.Contains("TitleCanvas", again);
    }

    [Fact]
    public void ResetWipesTheSaveAndSeedsItAnew()
    {
        using var session = new Session();
        // The save is moved away from its seeded values so the reset has something to undo.
        // Afterwards only chapter 0 is unlocked, both counts are back at 3 and the hint level is
        // back at 0.
        session.Save(s =>
        {
            s.ProgressDataList.ForEach(p => p.IsUnlock = true);
            (s.PieceUnlockCount, s.MuseumUnlockCount, s.HintDataList[0].Level) = (0, 1, 2);
        });
        Assert.Contains("TitleCanvas", session.Run("tap ResetButton", "show"));
        Assert.Equal(new[] { 0 }, Session.Storage.ProgressDataList.FindAll(p => p.IsUnlock).ConvertAll(p => p.ChapterNumber));
        Assert.Equal((3, 3, 0), (Session.Storage.PieceUnlockCount, Session.Storage.MuseumUnlockCount, Session.Storage.HintDataList[0].Level));
        Assert.Equal(36, Session.Storage.ProgressDataList.Count);
    }

    [Fact]
    public void EachUnlockDialogChangesItsOwnGroupAndNoChangesNothing()
    {
        using var session = new Session();
        session.Run("tap UnlockButton");
        // UnlockButton opens five dialogs, and "tap Yes N" answers the Nth. Each Yes changes only
        // its own group: 5 completes chapters up to 8, 4 sets their dead ends, 3 covers chapters
        // 24 and up, and 2 covers chapters 10 to 15.
        Assert.Equal(5, session.Show().Split("Dialog(Clone)/Title").Length - 1);
        session.Run("tap Yes 5");
        var storage = Session.Storage;
        Assert.True(storage.ProgressDataList.TrueForAll(p => (p.IsCompleted && p.IsUnlock) == (p.ChapterNumber <= 8)));
        session.Run("tap Yes 4");
        Assert.True(storage.ProgressDataList.TrueForAll(p => p.IsDeadEnd == (p.ChapterNumber <= 8)));
        session.Run("tap Yes 3");
        Assert.True(storage.ProgressDataList.FindAll(p => p.ChapterNumber >= 24).TrueForAll(p => p.IsCompleted));
        session.Run("tap Yes 2");
        Assert.True(storage.ProgressDataList.FindAll(p => p.ChapterNumber >= 10 && p.ChapterNumber <= 15).TrueForAll(p => p.IsCompleted));
        Assert.Contains("迷路編", session.Show());
        // No on the last dialog closes it, and chapters 16 to 23 stay locked and incomplete.
        session.Run("tap No 1");
        Assert.DoesNotContain("Dialog", session.Show());
        Assert.True(storage.ProgressDataList.FindAll(p => p.ChapterNumber >= 16 && p.ChapterNumber <= 23).TrueForAll(p => !p.IsCompleted && !p.IsUnlock));
        // The saved string already shows chapter 35 as unlocked and completed.
        Assert.Contains("タイトル35\",\"IsUnlock\":true,\"IsCompleted\":true", PlayerPrefs.GetString("StorageData"));
    }

    [Fact]
    public void CloseSceneUnloadsTheChartAndTheEndRollReturnsToTheTitle()
    {
        using var session = new Session();
        var title = session.Run("open chart_New", "tap CloseButton", "show");
        Assert.DoesNotContain("ChartCanvas", title);
        Assert.Contains("TitleCanvas", title);
        // After the EndRoll message, one second of waiting brings the title back.
        session.Run("tap TestButton", "adv Command=SendMessage Arg1=EndRoll");
        Assert.Contains("TitleCanvas", session.Run("wait 1", "show"));
    }

    [Fact]
    public void TheStoryToggleShowsItsViewAndTheUrlButtonOpensItsAddress()
    {
        using var session = new Session();
        var story = session.Run("open chart_New", "tap StoryToggle", "show");
        Assert.Contains("StoryToggle [story_selected]", story);
        Assert.Contains("MyStoryView [my_story]", story);
        Assert.DoesNotContain("OtherStoryView", story);
        Assert.Contains("StoryToggle [story_unselected]", session.Run("tap StoryToggle", "show"));
        // The OpenURL call is checked through the session log.
        session.Run("tap UrlButton");
        Assert.Contains("OpenURL: https://example.com/contact", session.Log);
    }
}
