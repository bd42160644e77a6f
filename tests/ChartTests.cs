/*
 * Tests the chart screen through a Session: each test saves a changed Storage, opens chart_New and
 * checks the rows' colours and buttons, the footer and achievement text from Show, the dialogs a
 * tapped chapter raises and the progress written to PlayerPrefs under StorageData. Tab 0 holds
 * chapters such as 0 and 1, tab 1 the pieces from chapter 24 up, and tab 2 special chapters such
 * as 12, as the rows each test taps there show.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ChartTests
{
    static Session OpenChart(System.Action<Storage> change = null)
    {
        var session = new Session();
        // The change is saved ahead of "open chart_New" so the chart is built from the changed
        // storage.
        if (change != null) session.Save(change);
        session.Run("open chart_New");
        return session;
    }

    [Fact]
    public void TabsShowTheirRowsRateAndFooterAndTheChosenTabCantBeTappedAgain()
    {
        using var session = OpenChart(s =>
        {
            s.ProgressDataList[0].IsCompleted = true;
            s.ProgressDataList[1].IsDeadEnd = true;
            s.ProgressDataList[10].IsCompleted = true;
            s.PieceUnlockCount = 2;
        });
        Assert.Contains("Achievement: 達成率:11", session.Show());
        var pieces = session.Run("tap Tab1", "show");
        // The chosen tab shows as (off) because its button can't be tapped again, and only its own
        // scroll rows remain on screen.
        Assert.Contains("Tab1 (off)", pieces);
        Assert.Contains("Footer: 条件を達成するとシナリオを解禁することができます（2/3）", pieces);
        Assert.Contains("Tab1Scroll/Chapter24", pieces);
        Assert.DoesNotContain("Tab0Scroll", pieces);
        // A second tap on the chosen tab must change nothing, so the whole screen text stays the
        // same.
        Assert.Equal(pieces, session.Run("tap Tab1", "show"));
        var special = session.Run("tap Tab2", "show");
        Assert.Contains("Achievement: 達成率:10", special);
        Assert.Contains("Footer: 奇憶編その２は特別ルールになっています", special);
        Assert.DoesNotContain("Tab1Scroll", special);
    }

    [Fact]
    public void RowsShowTheirStateAndPieceConditionsLightOnTheirDeadEnd()
    {
        using var session = OpenChart(s =>
        {
            s.ProgressDataList[0].IsCompleted = true;
            s.ProgressDataList[1].IsDeadEnd = true;
        });
        // Chapter 0 is cleared, so its title and clear mark are white while its unreached dead end
        // mark keeps TitleColor; chapter 1 reached only its dead end, so that mark is white, its
        // title keeps TitleColor, its character is black and its button is shut.
        Assert.Equal(Color.white, Session.Get<Text>("Chapter0/Title").color);
        Assert.Equal(Color.white, Session.Get<Text>("Chapter0/Clear").color);
        Assert.Equal(ChartManager.TitleColor, Session.Get<Text>("Chapter0/DeadEnd").color);
        Assert.Equal(ChartManager.TitleColor, Session.Get<Text>("Chapter1/Title").color);
        Assert.Equal(Color.white, Session.Get<Text>("Chapter1/DeadEnd").color);
        Assert.Equal(Color.black, Session.Get<Image>("Chapter1/Character").color);
        Assert.False(Session.Get<Button>("Chapter1").interactable);
        session.Run("tap Tab1");
        // Chapter 1's dead end is the condition of piece 24, so that row opens and its condition
        // is white, while 26 and 32, whose conditions are unmet, keep TitleColor.
        Assert.True(Session.Get<Button>("Chapter24").interactable);
        Assert.Equal(Color.white, Session.Get<Text>("Chapter24/Condition").color);
        Assert.Equal(ChartManager.TitleColor, Session.Get<Text>("Chapter26/Condition").color);
        Assert.Equal(ChartManager.TitleColor, Session.Get<Text>("Chapter32/Condition").color);
    }

    [Fact]
    public void ClearingTheNormalChaptersUnlocksTheFoxHeaderAndAllGroupsTheLabyrinth()
    {
        // Completing chapters up to 8 names the first special header, keeps the second hidden,
        // saves chapter 10 as unlocked and also lights piece 32's condition.
        using (var session = OpenChart(s => s.ProgressDataList.FindAll(p => p.ChapterNumber <= 8).ForEach(p => p.IsCompleted = true)))
        {
            session.Run("tap Tab2");
            Assert.Equal("おきつねさま", Session.Get<Text>("SPHeader1Title").text);
            Assert.Equal("？？？？？？？", Session.Get<Text>("SPHeader2Title").text);
            Assert.Contains("\"ChapterNumber\":10,\"ChapterName\":\"チャプター10\",\"ChapterTitle\":\"タイトル10\",\"IsUnlock\":true", PlayerPrefs.GetString("StorageData"));
            session.Run("tap Tab1");
            Assert.Equal(Color.white, Session.Get<Text>("Chapter32/Condition").color);
        }
        // The second header needs more: chapters up to 15 and from 24 on, which also unlocks
        // chapter 16.
        using (var session = OpenChart(s => s.ProgressDataList.FindAll(p => p.ChapterNumber <= 15 || p.ChapterNumber >= 24).ForEach(p => p.IsCompleted = true)))
        {
            session.Run("tap Tab2");
            Assert.Equal("奇憶の迷路", Session.Get<Text>("SPHeader2Title").text);
            Assert.Contains("タイトル16\",\"IsUnlock\":true", PlayerPrefs.GetString("StorageData"));
        }
    }

    [Fact]
    public void TappingAnUnlockedChapterStartsItsScenarioAskingFirstWhenOneIsRunning()
    {
        using (var session = OpenChart())
        {
            session.Run("tap Chapter0");
            Assert.Contains("AdvEngine: now at *chapter0", session.Log);
        }
        using (var session = new Session())
        {
            // Tapping TestButton starts a scenario, so the chart asks before replacing it and
            // jumps only after Yes.
            session.Run("tap TestButton", "open chart_New", "tap Chapter0");
            // The doubled backslash makes the expected title hold a backslash and an n as text,
            // not a line break.
            Assert.Contains("Dialog(Clone)/Title: 今のシナリオを中断して\\nこのシナリオをプレイしますか？", session.Show());
            Assert.DoesNotContain("now at *chapter0", session.Log);
            session.Run("tap Yes");
            Assert.Contains("AdvEngine: now at *chapter0", session.Log);
        }
    }

    [Fact]
    public void ALockedPieceWhoseConditionIsMetIsUnlockedForAToken()
    {
        using var session = OpenChart(s => s.ProgressDataList[1].IsDeadEnd = true);
        session.Run("tap Tab1", "tap Chapter24");
        Assert.Contains("Title: このシナリオを解禁してプレイしますか？（3/3）", session.Show());
        session.Run("tap Yes");
        Assert.Contains("AdvEngine: now at *chapter24", session.Log);
        // A session starts with 3 tokens, as the dialog's (3/3) shows; unlocking piece 24 spends
        // one, leaving 2, and saves the chapter as unlocked.
        Assert.True(Session.Storage.ProgressDataList[24].IsUnlock);
        Assert.Equal(2, Session.Storage.PieceUnlockCount);
    }

    [Fact]
    public void ChapterZerosDeadEndReleasesNoPieceAndALockedChapterThatIsNoPieceStaysShut()
    {
        // Deconstruction assigns both fields in one expression lambda.
        using var session = OpenChart(s => (s.ProgressDataList[0].IsDeadEnd, s.ProgressDataList[12].IsCompleted) = (true, true));
        session.Run("tap Tab1");
        // Chapter 0's dead end lights no piece, so 32 keeps TitleColor; tapping it, or the
        // completed but locked chapter 12, opens no dialog and starts no scenario.
        Assert.Equal(ChartManager.TitleColor, Session.Get<Text>("Chapter32/Condition").color);
        session.Run("tap Chapter32", "tap Tab2", "tap Chapter12");
        Assert.DoesNotContain("Dialog", session.Show());
        Assert.DoesNotContain("Exception", session.Log);
        Assert.DoesNotContain("now at", session.Log);
    }

    [Fact]
    public void WithNoTokensLeftARewardVideoRefillsThem()
    {
        // With no tokens left, tapping a locked piece offers a video instead of an unlock.
        using var session = OpenChart(s => (s.PieceUnlockCount, s.MuseumUnlockCount) = (0, 1));
        session.Run("tap Tab1", "tap Chapter25");
        Assert.Contains("Title: 動画を見てシナリオ解禁数を増やしますか？", session.Show());
        var after = session.Run("tap Yes", "show");
        Assert.Contains("Title: シナリオ解禁数が増えました。（3/3）", after);
        Assert.Contains("Footer: 条件を達成するとシナリオを解禁することができます（3/3）", after);
        Assert.Contains("WatchPlace=Chart WatchAction=PieceUnlock", session.Log);
        // The reward refills the tokens to the full 3 without unlocking the tapped chapter 25.
        Assert.Equal(3, Session.Storage.PieceUnlockCount);
        Assert.False(Session.Storage.ProgressDataList[25].IsUnlock);
    }

    [Fact]
    public void AFailedRewardVideoInTheChartAllowsInterstitialsAgain()
    {
        using (var session = OpenChart(s => s.PieceUnlockCount = 0))
        {
            // The network is cut after the dialog opens and before Yes, so the video fails when
            // shown, and that failure must allow interstitials again.
            Assert.Contains("Title: 電波状況をお確かめください", session.Run("tap Tab1", "tap Chapter25", "net off", "tap Yes", "show"));
            Assert.True(AdManager.Instance.CanShowInterstital);
        }
        // This case takes the other video path: the correct-route offer of chapter 1, unlocked and
        // at its dead end with the answer seen (Level 2).
        using (var session = OpenChart(s => (s.ProgressDataList[1].IsUnlock, s.ProgressDataList[1].IsDeadEnd, s.HintDataList[1].Level) = (true, true, 2)))
        {
            Assert.Contains("Title: 電波状況をお確かめください", session.Run("tap Chapter1", "net off", "tap Yes", "show"));
            Assert.True(AdManager.Instance.CanShowInterstital);
            Assert.DoesNotContain("Exception", session.Log);
        }
    }

    [Fact]
    public void AChapterAtItsDeadEndWithTheAnswerSeenOffersTheCorrectRoute()
    {
        // Level 2 means the answer was seen, so a chapter at its dead end offers a video to start
        // from the correct route, whose label for chapter 12 is the special one.
        using (var session = OpenChart(s => (s.ProgressDataList[12].IsUnlock, s.ProgressDataList[12].IsDeadEnd, s.HintDataList[12].Level) = (true, true, 2)))
        {
            session.Run("tap Tab2", "tap Chapter12");
            Assert.Contains("Title: 動画を見ると正解ルートから開始することができます。見ますか？", session.Show());
            session.Run("tap Yes");
            Assert.Contains("AdvEngine: now at *特別編3正解ルート", session.Log);
        }
        using (var session = OpenChart(s => (s.ProgressDataList[1].IsUnlock, s.ProgressDataList[1].IsDeadEnd, s.HintDataList[1].Level) = (true, true, 2)))
        {
            // Declining the video leads to a second question, and Yes there starts the chapter
            // from its first label.
            session.Run("tap Chapter1", "tap No");
            Assert.Contains("Title: シナリオのはじめから開始しますか？", session.Show());
            session.Run("tap Yes");
            Assert.Contains("AdvEngine: now at *chapter1", session.Log);
        }
    }
}
