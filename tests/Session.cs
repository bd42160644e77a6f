// Drives the game through the Player, as a user would, with the player's log captured.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Player;
using UnityEngine;
using Utage;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Session : IDisposable
{
    readonly StringWriter _log = new StringWriter();
    readonly TextWriter _stderr = Console.Error;
    public readonly Game Game = new Game();

    /// <summary>A new run of the game; a first launch unless the saved data is kept.</summary>
    public Session(bool keepSavedData = false, params string[] beforeStart)
    {
        Console.SetError(_log);
        typeof(TitleManager).GetField("IsInitialized", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        (DataManager.ChapterNumber, DataManager.CallLabel, DataManager.NoDeadend, DataManager.IsChecked) = (1, null, false, false);
        if (!keepSavedData)
        {
            PlayerPrefs.DeleteAll();
            PlayerPrefs.Save();
        }
        foreach (var line in beforeStart) Game.Execute(line);
        Game.Start();
    }

    public string Log => _log.ToString();

    /// <summary>Runs typed lines; returns what the last one printed.</summary>
    public string Run(params string[] lines) => lines.Select(Game.Execute).ToList().LastOrDefault();

    public string Show() => Run("show");

    /// <summary>Queues a scenario row without the 2 s that a typed line plays, to watch it frame by frame.</summary>
    public void Row(string command, string arg1 = null, string arg2 = null) =>
        UnityEngine.Object.FindObjectOfType<AdvEngine>().AddRow(new StringGridRow(new[] { ("Command", command), ("Arg1", arg1), ("Arg2", arg2) }
            .Where(c => c.Item2 != null).ToDictionary(c => c.Item1, c => c.Item2)));

    public static Storage Storage => GameManager.Storage;

    /// <summary>Saves the storage after a test has set up what it needs, as the game would.</summary>
    public void Save(Action<Storage> change)
    {
        change(Storage);
        GameManager.Instance.SaveStorage();
    }

    /// <summary>The component on the active object whose path ends so.</summary>
    public static T Get<T>(string path) => PlayerLoop.LiveObjects().Last(o => ("/" + Game.Path(o)).EndsWith("/" + path)).GetComponent<T>();

    public void Dispose() => Console.SetError(_stderr);
}
