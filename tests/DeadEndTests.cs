/*
 * Tests the dead end screen and the in-game hint button: each case starts a Session, saves any
 * Storage change, turns the network on, starts play with TestButton and sends a DeadEnd or Chapter
 * command as a scenario row, then checks the screen text, the log, the saved JSON and the hint
 * Level. As the tests read it, Level 0 means nothing seen, 1 the hint seen and 2 the answer seen.
 */
using UnityEngine;
using Xunit;

public class DeadEndTests
{
    static Session AtDeadEnd(int chapter, System.Action<Storage> change = null, params string[] beforeStart)
    {
        // The beforeStart commands go to the Session constructor and "net on" always follows, so a
        // test can start offline yet reach the dead end online.
        var session = new Session(false, beforeStart);
        if (change != null) session.Save(change);
        // The row is a SendMessage command with Arg1 DeadEnd and the chapter number in Arg2;
        // chapter 3 gives Arg2=3.
        session.Run("net on", "tap TestButton", $"adv Command=SendMessage Arg1=DeadEnd Arg2={chapter}");
        return session;
    }

    [Fact]
    public void TheDeadEndShowsTheChapterAndItsMessageAndIsSaved()
    {
        using (var session = AtDeadEnd(3))
        {
            var screen = session.Show();
            Assert.Contains("ChapterLabel: チャプター3", screen);
            Assert.Contains("Message: チャプター3のデッドエンド", screen);
            Assert.Contains("HintButton/Label: ヒントを見る", screen);
            // The dead end is saved at once: chapter 3's stored progress has IsDeadEnd true while
            // it is still locked and not completed.
            Assert.Contains("タイトル3\",\"IsUnlock\":false,\"IsCompleted\":false,\"IsDeadEnd\":true", PlayerPrefs.GetString("StorageData"));
        }
        // With the answer already seen, chapter 12's button is labelled for the answer and the
        // special chapter label is shown.
        using (var session = AtDeadEnd(12, s => s.HintDataList[12].Level = 2))
        {
            var screen = session.Show();
            Assert.Contains("ChapterLabel: 特別編", screen);
            Assert.Contains("HintButton/Label: 解答を見る", screen);
        }
    }

    [Fact]
    public void HintsCostAVideoEachThenTheAnswerShowsFreely()
    {
        using var session = AtDeadEnd(3);
        session.Run("tap HintButton");
        Assert.Contains("Title: 動画を見てヒントを見ますか？", session.Show());
        // The first paid view raises Level from 0 to 1 and shows the hint; the second raises it to
        // 2, shows the answer and removes the hint button.
        var hint = session.Run("tap Yes", "show");
        Assert.Contains("HintPanel/Message: チャプター3のヒント", hint);
        Assert.Contains("HintPanel/ChapterName: チャプター3", hint);
        Assert.Contains("HintButton/Label: 解答を見る", hint);
        Assert.Contains("WatchPlace=Hint WatchAction=First", session.Log);
        Assert.Contains("\"Hint1\":\"チャプター3のヒント\",\"Answer\":\"チャプター3の解答\",\"Level\":1", PlayerPrefs.GetString("StorageData"));
        session.Run("tap HintButton");
        Assert.Contains("Title: 動画を見て解答を見ますか？", session.Show());
        var answer = session.Run("tap Yes", "show");
        Assert.Contains("HintPanel/Message: チャプター3の解答", answer);
        Assert.Contains("HintTitle [answer_title]", answer);
        Assert.DoesNotContain("HintButton", answer);
        Assert.Equal(2, Session.Storage.HintDataList[3].Level);
    }

    [Fact]
    public void WithTheAnswerSeenTheHintButtonShowsItWithNoVideo()
    {
        // At Level 2 the answer opens at once, with no video dialog.
        using var session = AtDeadEnd(4, s => s.HintDataList[4].Level = 2);
        var answer = session.Run("tap HintButton", "show");
        Assert.Contains("HintPanel/Message: チャプター4の解答", answer);
        Assert.DoesNotContain("Dialog", answer);
    }

    [Fact]
    public void ADeclinedOrFailedVideoShowsWhyChangesNothingAndAllowsInterstitialsAgain()
    {
        using (var session = AtDeadEnd(3))
        {
            // Declining the video must allow interstitials again, and a video that fails with the
            // network cut must leave Level at 0.
            session.Run("tap HintButton", "tap No");
            Assert.True(AdManager.Instance.CanShowInterstital);
            Assert.Contains("Title: 電波状況をお確かめください", session.Run("net off", "tap HintButton", "tap Yes", "show"));
            Assert.Equal(0, Session.Storage.HintDataList[3].Level);
            Assert.True(AdManager.Instance.CanShowInterstital);
            Assert.DoesNotContain("Exception", session.Log);
        }
        // Starting offline means no video has loaded, so even with the network back, Yes only
        // reports that the ad is not ready and Level stays 0.
        using (var session = AtDeadEnd(3, null, "net off"))
        {
            Assert.Contains("Title: 広告準備中です\\nもう一度お試しください", session.Run("tap HintButton", "tap Yes", "show"));
            Assert.Equal(0, Session.Storage.HintDataList[3].Level);
        }
    }

    [Fact]
    public void TitleAndRetryLeaveTheDeadEnd()
    {
        using (var session = AtDeadEnd(3))
        {
            Assert.Contains("TitleCanvas", session.Run("tap TitleButton", "show"));
        }
        using (var session = AtDeadEnd(3))
        {
            session.Run("tap RetryButton");
            Assert.Contains("AdvEngine: now at *chapter3", session.Log);
            Assert.Contains("WatchPlace=DeadEnd WatchAction=ChapterRestart", session.Log);
        }
        // Chapter 17 is handled differently: Retry doesn't jump to *chapter17, and the special
        // label stays on screen.
        using (var session = AtDeadEnd(17))
        {
            var screen = session.Run("tap RetryButton", "show");
            Assert.Contains("ChapterLabel: 特別編", screen);
            Assert.DoesNotContain("now at *chapter17", session.Log);
        }
    }

    [Fact]
    public void RetryWithTheAnswerSeenOffersTheCorrectRouteOrTheStart()
    {
        using (var session = AtDeadEnd(3, s => s.HintDataList[3].Level = 2))
        {
            session.Run("tap RetryButton");
            Assert.Contains("Title: 動画を見ると正解ルートから開始することができます。見ますか？", session.Show());
            session.Run("tap Yes");
            // Only part of the correct-route label is matched here.
            Assert.Contains("AdvEngine: now at 3正解", session.Log);
        }
        using (var session = AtDeadEnd(11, s => s.HintDataList[11].Level = 2))
        {
            session.Run("tap RetryButton", "tap No");
            Assert.Contains("Title: シナリオのはじめから開始しますか？", session.Show());
            session.Run("tap Yes");
            Assert.Contains("AdvEngine: now at *chapter11", session.Log);
        }
        // Cutting the network before Retry makes the correct-route video fail; the dialog explains
        // why, and interstitials are allowed again.
        using (var session = AtDeadEnd(3, s => s.HintDataList[3].Level = 2))
        {
            Assert.Contains("Title: 電波状況をお確かめください", session.Run("net off", "tap RetryButton", "tap Yes", "show"));
            Assert.True(AdManager.Instance.CanShowInterstital);
            Assert.DoesNotContain("Exception", session.Log);
        }
    }

    [Fact]
    public void InTheGameTheHintIconAndButtonFollowTheLevel()
    {
        using var session = new Session();
        // Chapter 2 is at Level 1 and chapter 3 at Level 2, and both show the hint_button1 image;
        // chapter 0, left at Level 0, shows hint_button0.
        session.Save(s => (s.HintDataList[2].Level, s.HintDataList[3].Level) = (1, 2));
        session.Run("tap TestButton", "adv Command=SendMessage Arg1=Chapter Arg2=2");
        Assert.Contains("HintButton [hint_button1]", session.Show());
        Assert.Contains("HintIconImage [hint_button1]", session.Run("adv Command=SendMessage Arg1=HintIcon Arg2=true", "show"));
        session.Run("adv Command=SendMessage Arg1=Chapter Arg2=3");
        Assert.Contains("HintButton [hint_button1]", session.Show());
        session.Run("adv Command=SendMessage Arg1=Chapter Arg2=0", "adv Command=SendMessage Arg1=HintIcon Arg2=true");
        Assert.Contains("HintIconImage [hint_button0]", session.Show());
        // Chapter 20 shows the icon in plain white, while chapter 17 hides it with zero alpha.
        session.Run("adv Command=SendMessage Arg1=Chapter Arg2=20", "adv Command=SendMessage Arg1=HintIcon Arg2=true");
        Assert.Equal(Color.white, Session.Get<UnityEngine.UI.Image>("HintIconImage").color);
        session.Run("adv Command=SendMessage Arg1=Chapter Arg2=17");
        Assert.Equal(0, Session.Get<UnityEngine.UI.Image>("HintIconImage").color.a);
    }
}
