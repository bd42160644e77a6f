// Plain stand-in for the Utage scenario engine: no scenario files, no text display. The engine
// boots, starts a game at a label, and runs scenario rows (the Player's "adv" lines) one at a time,
// in order: SendMessage, SendMessageByName, EndScenario and the custom commands.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Utage
{
    /// <summary>One scenario row: named cells (Command, Arg1 … Arg6, Text).</summary>
    public class StringGridRow
    {
        readonly Dictionary<string, string> _cells;
        public StringGridRow(Dictionary<string, string> cells) { _cells = cells; }

        internal string Cell(string name) => _cells.TryGetValue(name, out var value) ? value : string.Empty;

        public T[] ParseCellOptionalArray<T>(string columnName, T[] defaultVal)
        {
            var cell = Cell(columnName);
            return string.IsNullOrEmpty(cell) ? defaultVal : cell.Split(',').Select(v => (T)Convert.ChangeType(v.Trim(), typeof(T))).ToArray();
        }
    }

    public enum AdvColumnName { Text }

    public class AdvSettingDataManager { }

    public abstract class AdvCommand
    {
        protected AdvCommand(StringGridRow row) { RowData = row; }
        public StringGridRow RowData { get; }
        protected T ParseCell<T>(AdvColumnName name) => (T)Convert.ChangeType(RowData.Cell(name.ToString()), typeof(T));
        public abstract void DoCommand(AdvEngine engine);
        /// <summary>Asked every frame after DoCommand: true holds the next row back.</summary>
        public virtual bool Wait(AdvEngine engine) => false;
    }

    public class AdvCommandSendMessage : AdvCommand
    {
        public AdvCommandSendMessage(StringGridRow row) : base(row) { }
        public string Name => RowData.Cell("Arg1");
        public string Arg2 => RowData.Cell("Arg2");
        public bool IsWait { get; set; }

        public override void DoCommand(AdvEngine engine)
        {
            IsWait = true;
            engine.ScenarioPlayer.SendMessageTarget.SendMessage("OnDoCommand", this);
        }

        public override bool Wait(AdvEngine engine)
        {
            if (IsWait) engine.ScenarioPlayer.SendMessageTarget.SendMessage("OnWait", this);
            return IsWait;
        }
    }

    public class AdvCommandSendMessageByName : AdvCommand
    {
        public AdvCommandSendMessageByName(StringGridRow row) : base(row) { }

        public override void DoCommand(AdvEngine engine)
        {
            var target = GameObject.Find(RowData.Cell("Arg1"));
            if (target == null) Debug.LogError("SendMessageByName: no object " + RowData.Cell("Arg1"));
            else target.SendMessage(RowData.Cell("Arg2"), this);
        }
    }

    class AdvCommandEndScenario : AdvCommand
    {
        public AdvCommandEndScenario(StringGridRow row) : base(row) { }
        public override void DoCommand(AdvEngine engine) => engine.ScenarioPlayer.onEndScenario.Invoke(engine.ScenarioPlayer);
    }

    public static class AdvCommandParser
    {
        public delegate void CreateCustomCommandFromID(string id, StringGridRow row, AdvSettingDataManager dataManager, ref AdvCommand command);
        public static CreateCustomCommandFromID OnCreateCustomCommandFromID;

        internal static AdvCommand CreateCommand(StringGridRow row, AdvSettingDataManager dataManager)
        {
            AdvCommand command = null;
            var id = row.Cell("Command");
            OnCreateCustomCommandFromID?.Invoke(id, row, dataManager, ref command);
            switch (command == null ? id : null)
            {
                case null: return command;
                case "SendMessage": return new AdvCommandSendMessage(row);
                case "SendMessageByName": return new AdvCommandSendMessageByName(row);
                case "EndScenario": return new AdvCommandEndScenario(row);
                default:
                    Debug.LogError("Unknown command: " + id);
                    return null;
            }
        }
    }

    public class AdvParamManager
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        public bool TrySetParameter(string name, object value)
        {
            _values[name] = value;
            Debug.Log($"Param {name} = {value}");
            return true;
        }
    }

    public class AdvUiManager
    {
        public bool IsInputTrigCustom { get; set; }
    }

    public class AdvScenarioPlayer
    {
        public class EndScenarioEvent : UnityEvent<AdvScenarioPlayer> { }
        public EndScenarioEvent onEndScenario { get; } = new EndScenarioEvent();
        /// <summary>The object that receives OnDoCommand and OnWait.</summary>
        public GameObject SendMessageTarget { get; set; }
    }

    public class AdvEngine : MonoBehaviour
    {
        public class AdvEngineEvent : UnityEvent<AdvEngine> { }
        public GameObject sendMessageTarget;
        readonly Queue<StringGridRow> _rows = new Queue<StringGridRow>();
        readonly AdvSettingDataManager _dataManager = new AdvSettingDataManager();
        AdvCommand _current;

        public AdvParamManager Param { get; } = new AdvParamManager();
        public AdvUiManager UiManager { get; } = new AdvUiManager();
        public AdvScenarioPlayer ScenarioPlayer { get; } = new AdvScenarioPlayer();
        /// <summary>Raised when a game starts.</summary>
        public AdvEngineEvent OnClear { get; } = new AdvEngineEvent();
        public bool IsLoadEnd { get; private set; }

        void Awake() => ScenarioPlayer.SendMessageTarget = sendMessageTarget;

        /// <summary>
        /// Only logs the label, while Utage's engine jumps to that label and plays the scenario
        /// from there.
        /// </summary>
        public void JumpScenario(string label) => Debug.Log("AdvEngine: now at " + label);

        /// <summary>Queues one scenario row (the Player's "adv" line).</summary>
        public void AddRow(StringGridRow row) => _rows.Enqueue(row);

        internal void Boot()
        {
            if (IsLoadEnd) return;
            foreach (var manager in GetComponentsInChildren<AdvCustomCommandManager>()) manager.OnBootInit();
            IsLoadEnd = true;
            Debug.Log("AdvEngine: booted");
        }

        internal void StartGame(string label)
        {
            OnClear.Invoke(this);
            foreach (var manager in GetComponentsInChildren<AdvCustomCommandManager>()) manager.OnClear();
            if (string.IsNullOrEmpty(label)) Debug.Log("AdvEngine: game started from the beginning");
            else JumpScenario(label);
        }

        IEnumerable<T> GetComponentsInChildren<T>() => PlayerLoop.Tree(gameObject).SelectMany(o => o.components).OfType<T>();

        void Update()
        {
            while (IsLoadEnd)
            {
                if (_current != null && _current.Wait(this)) return;
                _current = null;
                if (_rows.Count == 0) return;
                _current = AdvCommandParser.CreateCommand(_rows.Dequeue(), _dataManager);
                _current?.DoCommand(this);
            }
        }
    }

    public class AdvEngineStarter : MonoBehaviour
    {
        public AdvEngine engine;

        public IEnumerator LoadEngineAsyncFromCacheManifest(Action onFailed) => LoadEngineAsync(onFailed);

        /// <summary>After a frame boots the engine, or, with no network, calls onFailed.</summary>
        public IEnumerator LoadEngineAsync(Action onFailed)
        {
            // No scenario data is downloaded or read, unlike Utage's starter, which loads the
            // engine's resources before booting; here only the network state decides between
            // booting and onFailed.
            yield return null;
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Debug.Log("AdvEngineStarter: load failed");
                onFailed();
            }
            else engine.Boot();
        }
    }

    public abstract class AdvCustomCommandManager : MonoBehaviour
    {
        public abstract void OnBootInit();
        public abstract void OnClear();
    }

    public class AdvCharacterGrayOutController : MonoBehaviour
    {
        List<string> _noGrayoutCharacters = new List<string>();
        public List<string> NoGrayoutCharacters
        {
            get => _noGrayoutCharacters;
            set { _noGrayoutCharacters = value; Debug.Log("NoGrayoutCharacters: " + string.Join(",", value)); }
        }
    }
}

public class UtageUguiTitle : MonoBehaviour
{
    public Utage.AdvEngine engine;
    public void Open() => gameObject.SetActive(true);

    public void OnTapStart()
    {
        gameObject.SetActive(false);
        engine.StartGame(null);
    }
}

public class UtageUguiLoadWait : MonoBehaviour { }

public class UtageUguiMainGame : MonoBehaviour
{
    public Utage.AdvEngine engine;

    /// <summary>Starts the game at the label once the engine has booted.</summary>
    public void OpenStartLabel(string label)
    {
        foreach (var title in UnityEngine.Object.FindObjectsOfType<UtageUguiTitle>()) title.gameObject.SetActive(false);
        StartCoroutine(WaitBoot(label));
    }

    IEnumerator WaitBoot(string label)
    {
        yield return new WaitUntil(() => engine.IsLoadEnd);
        engine.StartGame(label);
    }
}
