/*
 * Checks launch behaviour: CSVReader's parsing rules, seeding Storage from the CSV data on a first
 * run, and reading the saved string back on a later run. It also checks the chart that opens over
 * the title.
 */
using UnityEngine;
using Xunit;

public class LaunchTests
{
    [Fact]
    public void CsvReaderKeepsQuotedCommasLineBreaksAndEscapedQuotes()
    {
        // Quoted cells keep commas and CRLF, and a doubled quote inside quotes becomes a single
        // quote. The final CRLF ends row two without starting a third row.
        var rows = CSVReader.ParseCSV("a,\"b,c\",\"d\r\ne\"\r\n\"say \"\"hi\"\"\",x\r\n");
        Assert.Equal(new[] { "a", "b,c", "d\r\ne" }, rows[0]);
        Assert.Equal(new[] { "say \"hi\"", "x" }, rows[1]);
        Assert.Equal(2, rows.Count);
    }

    [Fact]
    public void CsvReaderSplitsCrlfAndLfRowsSkipsBlankLinesAndKeepsATrailingEmptyCell()
    {
        // LF and CRLF both end a row, and the blank lines between rows are dropped. A trailing
        // comma yields an empty last cell, giving three rows.
        var rows = CSVReader.ParseCSV("1,2\n3,4\r\n\r\n\n5,");
        Assert.Equal(new[] { "1", "2" }, rows[0]);
        Assert.Equal(new[] { "3", "4" }, rows[1]);
        Assert.Equal(new[] { "5", "" }, rows[2]);
        Assert.Equal(3, rows.Count);
        Assert.Equal(new[] { "a", "b" }, CSVReader.ParseCSV("a,b\n")[0]);
        Assert.Equal(new[] { "abc" }, Assert.Single(CSVReader.ParseCSV("abc\n")));
    }

    [Fact]
    public void FirstLaunchSeedsTheStorageFromTheCsvFilesAndSavesIt()
    {
        using var session = new Session();
        var storage = Session.Storage;
        // A first run seeds 36 chapters with only chapter 0 unlocked, 16 hints and the museum
        // entries.
        Assert.Equal(36, storage.ProgressDataList.Count);
        Assert.Equal(new[] { 0 }, storage.ProgressDataList.FindAll(p => p.IsUnlock).ConvertAll(p => p.ChapterNumber));
        Assert.Equal("*chapter35", storage.ProgressDataList[35].Label);
        Assert.Equal(16, storage.HintDataList.Count);
        Assert.Equal(Chapter.Tutorial, storage.MuseumDataList[0].Chapter);
        Assert.Equal(Route.DeadEnd, storage.MuseumDataList[3].Route);
        // The default of 1 means a 0 here proves that the first launch wrote the flag.
        Assert.Equal(0, PlayerPrefs.GetInt("IsInitialPlay", 1));
        Assert.Contains("\"ChapterNumber\":35", PlayerPrefs.GetString("StorageData"));
    }

    [Fact]
    public void NextLaunchReadsTheSavedDataBackInsteadOfSeeding()
    {
        // The first session saves a change and is disposed before the second one starts.
        // keepSavedData makes the second session read that save instead of seeding a new one.
        using (var first = new Session()) first.Save(s => s.ProgressDataList[3].IsCompleted = true);
        using var next = new Session(keepSavedData: true);
        Assert.True(Session.Storage.ProgressDataList[3].IsCompleted);
        Assert.Equal(36, Session.Storage.ProgressDataList.Count);
    }

    [Fact]
    public void TheChartOpensOverTheTitleWithItsRows()
    {
        using var session = new Session();
        Assert.Contains("Canvas-Test/TestButton/Text: テスト", session.Show());
        var chart = session.Run("open chart_New", "show");
        Assert.Contains("Chapter0/Title: タイトル0", chart);
        // Chapter 1 is still locked, so its title is masked, and the achievement rate starts at 0.
        Assert.Contains("Chapter1/Title: ？ ？ ？ ？", chart);
        Assert.Contains("Achievement: 達成率:0", chart);
    }
}
