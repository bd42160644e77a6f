/*
 * Drives the game scene through a Session, checking the session log, the text that "show" prints,
 * the shared Storage, DataManager and PlayerPrefs. Each test first taps the title's TestButton to
 * reach the scenario. It then feeds scenario commands, taps and typed text, with simulated time
 * advanced through PlayerLoop.Run or "wait". Most message tests go through Send, which issues one
 * SendMessage command and returns the screen text right after it. Each session sits in a using
 * block, so it is disposed when its test ends.
 */
using UnityEngine;
using UnityEngine.UI;
using Utage;
using Xunit;

public class GameSceneTests
{
    /// <summary>The game scene, started at "*テスト" by the title's TestButton.</summary>
    static Session InGame()
    {
        var session = new Session();
        session.Run("tap TestButton");
        return session;
    }

    /// <summary>
    /// Puts the message name in Arg1 and its argument in Arg2, then runs "show" so callers can
    /// assert on the screen the message produced. With the default arg, Arg2 is sent with nothing
    /// after it.
    /// </summary>
    static string Send(Session session, string name, string arg = "") =>
        session.Run($"adv Command=SendMessage Arg1={name} Arg2={arg}", "show");

    [Fact]
    public void TheTestButtonStartsTheScenarioAtItsLabelInTheGameScene()
    {
        using var session = InGame();
        Assert.NotNull(Object.FindObjectOfType<AdvEngine>());
        Assert.Contains("AdvEngine: now at *テスト", session.Log);
        Assert.Contains("Param unity56OrNewer = True", session.Log);
    }

    [Fact]
    public void ChapterStartShowsTheChapterAndHoldsTheNextRowUntilItHasEnded()
    {
        using var session = InGame();
        // Both rows are queued before any time passes. The ChapterStart row has to hold back the
        // DebugLog row until its panel has ended.
        session.Row("SendMessage", "ChapterStart", "2");
        session.Row("SendMessage", "DebugLog", "next row");
        // After 0.5 seconds the panel is showing and the chapter number is set, but the held row
        // has not logged yet.
        PlayerLoop.Run(0.5f);
        Assert.Equal(2, DataManager.ChapterNumber);
        Assert.Contains("level_start level=2 level_name=タイトル2", session.Log);
        Assert.Contains("ChapterPanel/ChapterName: チャプター2", Player.Game.Show());
        Assert.DoesNotContain("next row", session.Log);
        // By 1.5 seconds in all, the panel is gone and the held row has finally run.
        PlayerLoop.Run(1);
        Assert.DoesNotContain("ChapterPanel", Player.Game.Show());
        Assert.Contains("next row", session.Log);
    }

    [Fact]
    public void LocationNameAndTheWindowsFollowTheirCommands()
    {
        using var session = InGame();
        Assert.Contains("LocationNameText/Text: 駅前", Send(session, "LocationName", "駅前"));
        // HideLocation removes the location text, so its name no longer appears in the shown tree.
        Assert.DoesNotContain("LocationNameText", Send(session, "HideLocation"));
        // The red window replaces the default window rather than sitting over it.
        var red = Send(session, "RedWindow");
        Assert.Contains("RedMessageWindow [window_red]", red);
        Assert.DoesNotContain("DefaultWindow", red);
        Assert.Contains("DefaultWindow [window_normal]", Send(session, "NormalWindow"));
    }

    [Fact]
    public void AnAnswerPopUpJumpsToTheKeptLabelOnYesAndIsNotOfferedAgain()
    {
        using var session = InGame();
        // Answer keeps the label that a correct answer jumps to, so it must be sent before the
        // popup is opened.
        Send(session, "Answer", "*正解ルート");
        // SendMessageByName calls EnableAnswerWindow on RedWindow. The tap on MessageWindowButton
        // is what then offers the popup.
        session.Run("adv Command=SendMessageByName Arg1=RedWindow Arg2=EnableAnswerWindow", "tap MessageWindowButton");
        Assert.Contains("Popup/YesButton", session.Show());
        var after = session.Run("tap YesButton", "show");
        Assert.Contains("正解", session.Log);
        Assert.Contains("AdvEngine: now at *正解ルート", session.Log);
        Assert.DoesNotContain("Popup", after);
        // A second tap after a correct answer brings no popup, so an answer is offered only once.
        Assert.DoesNotContain("Popup", session.Run("tap MessageWindowButton", "show"));
    }

    [Fact]
    public void NoClosesThePopUpAndYesWithNoLabelIsWrong()
    {
        using var session = InGame();
        // No answer label is kept in this test. That is why the later Yes is logged as wrong
        // instead of jumping.
        session.Run("adv Command=SendMessageByName Arg1=RedWindow Arg2=EnableAnswerWindow", "tap MessageWindowButton", "tap NoButton");
        Assert.DoesNotContain("Popup", session.Show());
        Assert.Contains("MessageWindowButton", session.Show());
        // After No, the button stays and can offer the popup again.
        session.Run("tap MessageWindowButton", "tap YesButton");
        Assert.Contains("不正解", session.Log);
    }

    [Fact]
    public void ThePopUpIsNotOfferedInPieceChaptersNorInChapterZeroWithoutDeadEnds()
    {
        using var session = InGame();
        session.Run("adv Command=SendMessageByName Arg1=RedWindow Arg2=EnableAnswerWindow");
        // Chapter 24 is one of the piece chapters, where the popup is withheld even with the
        // answer window enabled.
        Send(session, "Chapter", "24");
        Assert.DoesNotContain("Popup", session.Run("tap MessageWindowButton", "show"));
        // Chapter 0 together with NoDeadend is the second case in which no popup appears.
        Send(session, "Chapter", "0");
        Send(session, "NoDeadend", "true");
        Assert.DoesNotContain("Popup", session.Run("tap MessageWindowButton", "show"));
    }

    [Fact]
    public void DeadEndOpensTheDeadEndScreenForThatChapter()
    {
        using var session = InGame();
        var screen = Send(session, "DeadEnd", "3");
        Assert.Contains("ChapterLabel: チャプター3", screen);
        Assert.Contains("Message: チャプター3のデッドエンド", screen);
    }

    [Fact]
    public void CompletedMarksTheChapterUnlocksTheNextAndEndScenarioGoesBackToTheChart()
    {
        using var session = InGame();
        // Completing chapter 0 marks entry 0 completed and unlocks entry 1. It also logs level_end
        // and writes the unlocked chapter 1 into the saved string.
        Send(session, "Completed", "0");
        Assert.True(Session.Storage.ProgressDataList[0].IsCompleted);
        Assert.True(Session.Storage.ProgressDataList[1].IsUnlock);
        Assert.Contains("level_end level=0", session.Log);
        // EndScenario after an ordinary chapter opens the chart over the title.
        var chart = session.Run("adv Command=EndScenario", "show");
        Assert.Contains("TitleCanvas", chart);
        Assert.Contains("Chapter0/Title: タイトル0", chart);
        Assert.Contains("\"ChapterNumber\":1,\"ChapterName\":\"チャプター1\",\"ChapterTitle\":\"タイトル1\",\"IsUnlock\":true", PlayerPrefs.GetString("StorageData"));
    }

    [Fact]
    public void CompletedUnlocksNothingAfterAPieceOrBeforeTheLabyrinthAndTheTutorialIsRecorded()
    {
        using var session = InGame();
        // Chapters 24 (a piece) and -1 (the tutorial) and 15 each complete without unlocking the
        // entry after them. The -1 case sets TutorialUnlock instead.
        Send(session, "Completed", "24");
        Send(session, "Completed", "-1");
        Send(session, "Completed", "15");
        Assert.False(Session.Storage.ProgressDataList[25].IsUnlock);
        Assert.False(Session.Storage.ProgressDataList[16].IsUnlock);
        Assert.True(Session.Storage.TutorialUnlock);
        Assert.Contains("level_end level=-1 level_name=チュートリアル", session.Log);
        // After these completions, ending the scenario shows the title without the chart.
        var title = session.Run("adv Command=EndScenario", "show");
        Assert.Contains("TitleCanvas", title);
        Assert.DoesNotContain("ChartCanvas", title);
    }

    [Fact]
    public void AfterChapterEightTheGameReturnsToTheTitleOnly()
    {
        using var session = InGame();
        // After chapter 8, ending the scenario goes to the title and skips the chart.
        Send(session, "Completed", "8");
        var title = session.Run("adv Command=EndScenario", "show");
        Assert.Contains("TitleCanvas", title);
        Assert.DoesNotContain("ChartCanvas", title);
    }

    [Fact]
    public void TheOtherMessagesDoWhatTheyName()
    {
        using var session = InGame();
        Send(session, "TutorialCompleted", "title");
        Assert.True(Session.Storage.TutorialUnlock);
        Send(session, "Chapter", "5");
        Assert.Equal(5, DataManager.ChapterNumber);
        // With the hint icon shown and then NoDeadend set, the icon image ends up with an alpha of
        // 0.
        Assert.Contains("HintIconImage [hint_button0]", Send(session, "HintIcon", "true"));
        Send(session, "NoDeadend", "true");
        Assert.Equal(0, Session.Get<Image>("HintIconImage").color.a);
        Assert.True(DataManager.NoDeadend);
        Send(session, "DebugLog", "a line");
        // An unknown message name is only logged as "Unknown Message" and the session carries on.
        Send(session, "Mystery", "x");
        Assert.Contains("a line", session.Log);
        Assert.Contains("Unknown Message:Mystery", session.Log);
        // EndRoll is sent through the raw command with no Arg2.
        Assert.Contains("EndRoll/Credits", session.Run("adv Command=SendMessage Arg1=EndRoll", "show"));
        Assert.Contains("TitleCanvas", Send(session, "ChangeScene", "title"));
    }

    [Fact]
    public void CustomCommandsAndSendMessageByNameReachTheirScripts()
    {
        using var session = InGame();
        session.Run("adv Command=DebugLog Text=from a custom command");
        Assert.Contains("from a custom command", session.Log);
        // The controller is fetched once, so the same instance is checked after each of the two
        // calls.
        var controller = Object.FindObjectOfType<AdvCharacterGrayOutController>();
        // Arg3 "A,B" is split on the comma into two names. The same call without Arg3 empties the
        // list.
        session.Run("adv Command=SendMessageByName Arg1=CharacterGrayOutController Arg2=ChangeNoGrayoutCharancter Arg3=A,B");
        Assert.Equal(new[] { "A", "B" }, controller.NoGrayoutCharacters);
        session.Run("adv Command=SendMessageByName Arg1=CharacterGrayOutController Arg2=ChangeNoGrayoutCharancter");
        Assert.Empty(controller.NoGrayoutCharacters);
    }

    [Fact]
    public void InputFileldWaitsForTheTextAndSetsTheParameter()
    {
        using var session = InGame();
        Assert.Contains("InputField [input_field]", Send(session, "InputFileld", "name"));
        // This row is queued behind the open input field and must not run until text has been
        // typed.
        session.Run("adv Command=SendMessage Arg1=DebugLog Arg2=next row");
        Assert.DoesNotContain("next row", session.Log);
        // Typing closes the field, stores the text in the parameter named by the message argument,
        // and releases the held row.
        Assert.DoesNotContain("InputField", session.Run("type InputField 太郎", "show"));
        Assert.Contains("Param name = 太郎", session.Log);
        Assert.Contains("next row", session.Log);
    }

    [Fact]
    public void WithNoNetworkTheEngineOffersARetryThatLoadsIt()
    {
        using var session = new Session();
        // With the network off, tapping TestButton brings up a retry dialog and the engine never
        // logs that it booted. Turning the network on and tapping Yes loads it and reaches the
        // label.
        var dialog = session.Run("net off", "tap TestButton", "show");
        Assert.Contains("Title: ファイルのダウンロードに失敗しました\\n電波状況をお確かめのうえ\\nもう一度お試しください", dialog);
        Assert.Contains("Yes/Text: リトライ", dialog);
        Assert.DoesNotContain("AdvEngine: booted", session.Log);
        session.Run("net on", "tap Yes");
        Assert.Contains("AdvEngine: now at *テスト", session.Log);
    }

    [Fact]
    public void TheSamplesJumpAndStartTheGame()
    {
        using (var session = InGame())
        {
            // JumpButton goes to the same label again, so the arrival line appears twice. Split
            // gives one more part than there are matches, hence the minus one.
            session.Run("tap JumpButton");
            Assert.Equal(2, session.Log.Split("AdvEngine: now at *テスト").Length - 1);
        }
        using (var session = new Session())
        {
            // The Kioku sample starts the game only after a delay. Nothing has started right after
            // opening, but it has within two seconds.
            session.Run("open Kioku");
            Assert.DoesNotContain("game started", session.Log);
            session.Run("wait 2");
            Assert.Contains("AdvEngine: game started from the beginning", session.Log);
            Assert.Contains("Param unity56OrNewer = True", session.Log);
        }
    }
}
