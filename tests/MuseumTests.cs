/*
 * Tests the museum: MuseumData.IsConditionClear against Storage, the state each row shows,
 * spending and refilling the unlock count, and leaving the museum. OpenMuseum writes a change into
 * the save through Session.Save and only then opens the museum, so the rows are built from the
 * changed data.
 */
using Xunit;

public class MuseumTests
{
    /// <summary>
    /// The change is applied before "open museum", so it has to be one the museum reads when it
    /// builds its rows.
    /// </summary>
    static Session OpenMuseum(System.Action<Storage> change)
    {
        var session = new Session();
        session.Save(change);
        session.Run("open museum");
        return session;
    }

    /// <summary>
    /// Clears the tutorial, completes chapter 0 and marks museum entry 1 unlocked. This gives the
    /// mix of ready, unlocked and locked rows that the row tests expect.
    /// </summary>
    static void TutorialClearedAndFirstEntryUnlocked(Storage s)
    {
        s.TutorialUnlock = true;
        s.ProgressDataList[0].IsCompleted = true;
        s.MuseumDataList[1].IsUnlock = true;
    }

    [Fact]
    public void ConditionsFollowTheTutorialTheChapterRouteAndMissingProgress()
    {
        using var session = new Session();
        var storage = Session.Storage;
        // In this test, the second argument is the chapter, with -1 for the tutorial. A third
        // argument of 1 makes the entry depend on the dead end rather than on completion.
        var tutorial = new MuseumData(0, -1, 0, "", "", "");
        var normal = new MuseumData(1, 2, 0, "", "", "");
        var deadEnd = new MuseumData(2, 2, 1, "", "", "");
        Assert.False(tutorial.IsConditionClear() || normal.IsConditionClear() || deadEnd.IsConditionClear());
        storage.TutorialUnlock = true;
        storage.ProgressDataList[2].IsDeadEnd = true;
        Assert.True(tutorial.IsConditionClear());
        Assert.False(normal.IsConditionClear());
        Assert.True(deadEnd.IsConditionClear());
        storage.ProgressDataList[2].IsCompleted = true;
        Assert.True(normal.IsConditionClear());
        // Chapter 99 has no progress entry among the 36, and the condition simply reads false.
        Assert.False(new MuseumData(3, 99, 0, "", "", "").IsConditionClear());
    }

    [Fact]
    public void RowsShowWhetherTheyAreLockedReadyOrUnlocked()
    {
        using var session = OpenMuseum(TutorialClearedAndFirstEntryUnlocked);
        var rows = session.Show();
        Assert.Contains("Contents/MuseumRow(Clone)/Title: 解禁可能", rows);
        Assert.Contains("Contents/MuseumRow(Clone)/Title: 資料1", rows);
        Assert.Contains("Contents/MuseumRow(Clone)/Title: 条件未達成", rows);
        Assert.Contains("Footer: 条件を達成すると資料を解禁することができます（3/3）", rows);
        Assert.Equal(UnityEngine.Color.gray, Session.Get<UnityEngine.UI.Image>("MuseumRow(Clone)").color);
    }

    [Fact]
    public void AReadyRowIsUnlockedForOneCountAndShownUntilClosed()
    {
        using var session = OpenMuseum(TutorialClearedAndFirstEntryUnlocked);
        // Tapping the ready row asks for confirmation with the count at 3 of 3. Yes spends one
        // count, leaving 2, saves the entry as unlocked and opens its viewer.
        session.Run("tap MuseumRow 1");
        Assert.Contains("Title: この資料を見ますか？（3/3）", session.Show());
        var viewer = session.Run("tap Yes", "show");
        Assert.Contains("MuseumPanel/PanelImage [museum0]", viewer);
        Assert.Contains("Title: 資料0", viewer);
        Assert.Equal(2, Session.Storage.MuseumUnlockCount);
        Assert.Contains("\"Title\":\"資料0\",\"ImageName\":\"museum0\",\"Conditions\":\"チュートリアルをクリアする\",\"IsUnlock\":true", UnityEngine.PlayerPrefs.GetString("StorageData"));
        Assert.DoesNotContain("MuseumPanel", session.Run("tap PanelCloseButton", "show"));
        Assert.Contains("MuseumPanel/PanelImage [museum1]", session.Run("tap MuseumRow 2", "show"));
    }

    [Fact]
    public void WithNoCountLeftAVideoRefillsIt()
    {
        // With the tutorial cleared but the count at 0, a ready row offers a video instead.
        // Watching it logs the museum unlock placement and refills the count to 3.
        using var session = OpenMuseum(s => (s.TutorialUnlock, s.MuseumUnlockCount) = (true, 0));
        session.Run("tap MuseumRow 1");
        Assert.Contains("Title: 動画を見て資料解禁数を増やしますか？", session.Show());
        var after = session.Run("tap Yes", "show");
        Assert.Contains("Title: 資料解禁数が増えました。（3/3）", after);
        Assert.Contains("Footer: 条件を達成すると資料を解禁することができます（3/3）", after);
        Assert.Contains("WatchPlace=Museum WatchAction=Unlock", session.Log);
        Assert.Equal(3, Session.Storage.MuseumUnlockCount);
    }

    [Fact]
    public void ALockedRowShowsItsConditionsAndCloseLeavesTheMuseum()
    {
        using var session = OpenMuseum(s => { });
        // Row 3 is still locked in a default save, so tapping it shows its condition text.
        Assert.Contains("Title: -条件-\\nチャプター1をクリアする", session.Run("tap MuseumRow 3", "show"));
        var title = session.Run("tap CloseButton", "show");
        Assert.DoesNotContain("MuseumCanvas", title);
        Assert.Contains("TitleCanvas", title);
    }
}
