// The Unity player's part: runs the frame loop and turns typed lines into taps, text input and
// scenario rows. After each line it plays 2 seconds of game time.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utage;

namespace Player
{
    public class Game
    {
        public bool Quit { get; private set; }

        public Game()
        {
            PlayerLoop.Reset();
            Scenes.Register();
        }

        public void Start()
        {
            SceneManager.LoadScene("title");
            PlayerLoop.Run(2);
        }

        /// <summary>Runs one typed line; returns what it prints.</summary>
        public string Execute(string line)
        {
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return "";
            var output = "";
            switch (words[0])
            {
                case "open" when words.Length == 2:
                    SceneManager.LoadScene(words[1], LoadSceneMode.Additive);
                    break;
                case "tap" when words.Length == 1:
                    Input.Tap();
                    break;
                case "tap":
                    output = Tap(words[1], words.Length > 2 ? int.Parse(words[2]) : 0);
                    break;
                case "type" when words.Length >= 2:
                    output = Type(words[1], string.Join(" ", words.Skip(2)));
                    break;
                case "adv":
                    output = Adv(words.Skip(1));
                    break;
                case "net" when words.Length == 2:
                    Application.internetReachability = words[1] == "off" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
                    break;
                case "wait" when words.Length == 2:
                    PlayerLoop.Run(float.Parse(words[1]));
                    break;
                case "show":
                    output = Show();
                    break;
                case "quit":
                    Quit = true;
                    return "";
                default:
                    return "Unknown command: " + line + Environment.NewLine;
            }
            PlayerLoop.Run(2);
            return output;
        }

        /// <summary>The newest active object so named, or the n-th from 1 where several are.</summary>
        static GameObject Find(string name, int n = 0)
        {
            var found = PlayerLoop.LiveObjects().Where(o => o.name == name || o.name == name + "(Clone)").ToList();
            return n == 0 ? found.LastOrDefault() : found.ElementAtOrDefault(n - 1);
        }

        static string Tap(string name, int n)
        {
            var target = Find(name, n);
            if (target?.GetComponent<Button>() is Button button) button.Click();
            else if (target?.GetComponent<Toggle>() is Toggle toggle) toggle.Click();
            else return $"Nothing to tap: {name}{Environment.NewLine}";
            return "";
        }

        static string Type(string name, string text)
        {
            if (!(Find(name)?.GetComponent<InputField>() is InputField field)) return $"No input field: {name}{Environment.NewLine}";
            field.text = text;
            field.onEndEdit.Invoke(text);
            return "";
        }

        /// <summary>One scenario row from Cell=value words; a word with no '=' goes on the value before it.</summary>
        static string Adv(IEnumerable<string> words)
        {
            var engine = UnityEngine.Object.FindObjectOfType<AdvEngine>();
            if (engine == null) return "No scenario engine in the loaded scenes" + Environment.NewLine;
            var cells = new Dictionary<string, string>();
            string last = null;
            foreach (var word in words)
            {
                var i = word.IndexOf('=');
                if (i > 0) cells[last = word.Substring(0, i)] = word.Substring(i + 1);
                else if (last != null) cells[last] += " " + word;
            }
            engine.AddRow(new StringGridRow(cells));
            return "";
        }

        /// <summary>Every active Text, every active Image with a sprite, (off) after a button that can't be used, and the
        /// colour of the Text or Image where it isn't opaque white.</summary>
        public static string Show()
        {
            var output = new StringBuilder();
            foreach (var o in PlayerLoop.LiveObjects())
            {
                var line = "";
                Graphic shown = null;
                if (o.GetComponent<Text>() is Text text && text.enabled) (line, shown) = (line + ": " + text.text.Replace("\n", "\\n"), text);
                if (o.GetComponent<Image>() is Image image && image.enabled && image.sprite != null) (line, shown) = (line + $" [{image.sprite.name}]", shown ?? image);
                if (o.GetComponent<Selectable>() is Selectable selectable && !selectable.interactable) line += " (off)";
                if (shown != null && shown.color != Color.white) line += " #" + string.Concat(new[] { shown.color.r, shown.color.g, shown.color.b, shown.color.a }.Select(c => ((int)Math.Round(c * 255)).ToString("X2")));
                if (line != "") output.AppendLine(Path(o) + line);
            }
            return output.ToString();
        }

        public static string Path(GameObject o) => o.transform.parent == null ? o.name : Path(o.transform.parent.gameObject) + "/" + o.name;
    }
}
