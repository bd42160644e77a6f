// The scenes that the scripts load by name, and the prefabs they instantiate, built in code in
// place of Unity's scene and prefab files. Fields are set as a scene file would set them, and each
// button's onClick is wired to its handler as the scene would wire it.
using System.Collections.Generic;
using System.Linq;
using GoogleMobileAds;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Utage;
using static Player.Build;

namespace Player
{
    static class Scenes
    {
        static Dialog _dialogPrefab;
        static MuseumRow _museumRowPrefab;

        public static void Register()
        {
            PlayerLoop.Build(null, BuildPrefabs);
            SceneManager.Register("title", Title);
            SceneManager.Register("chart_New", Chart);
            SceneManager.Register(GameSettings.GameSceneName, Kioku);
            SceneManager.Register("deadend", DeadEndScene);
            SceneManager.Register("EndRoll", EndRoll);
            SceneManager.Register("museum", Museum);
        }

        static void BuildPrefabs()
        {
            var dialog = Obj("Dialog");
            var yes = Obj("Yes", dialog.transform).AddComponent<DialogButton>();
            Text("Text", yes.transform, "OK");
            var no = Obj("No", dialog.transform).AddComponent<DialogButton>();
            Text("Text", no.transform, "キャンセル");
            _dialogPrefab = Add<Dialog>(dialog, ("_txtTitle", Text("Title", dialog.transform)), ("_btnYes", yes), ("_btnNo", no));
            Resources.RegisterPrefab("Prefabs/Dialog", dialog);

            var row = Obj("MuseumRow");
            var button = row.AddComponent<Button>();
            var background = row.AddComponent<Image>();
            _museumRowPrefab = Add<MuseumRow>(row, ("_btnContents", button), ("_textTitle", Text("Title", row.transform)),
                ("_imageBackgound", background), ("_disabledColor", Color.gray));
        }

        /// <summary>The managers every scene holds; returns the DialogCanvas.</summary>
        static Transform Managers()
        {
            Obj("GameManager").AddComponent<GameManager>();
            var fade = Obj("FadeManager");
            var image = Image("Fade", fade.transform, null);
            image.color = new Color(0, 0, 0, 0);
            var transitioner = Add<Transitioner>(fade, ("_image", image));
            Add<FadeManager>(fade, ("_transitioner", transitioner));
            Obj("AdManager").AddComponent<AdManager>();
            return Obj("DialogCanvas").transform;
        }

        static void Title()
        {
            Managers();
            Obj("FirebaseManager").AddComponent<FirebaseManager>();
            var logo = Obj("LogoCanvas");
            Add<NextButton>(logo, ("SceneName", "title"));
            Image("Logo", logo.transform, Sprite("logo"));
            var logoAnimation = Image("LogoAnimation", logo.transform, Sprite("logo_animation")).gameObject;
            Add<WaitAnimator>(logoAnimation, ("animator", logoAnimation.AddComponent<Animator>()));
            Add<TitleManager>(Obj("TitleManager"), ("_logoCanvas", logo));

            var menu = Obj("TitleCanvas").transform;
            Image("TitleImage", menu, Sprite("title"));
            Wired<OpenUrlButton>("UrlButton", menu, "お問い合わせ", c => () => c.OnClickOpenURL("https://example.com/contact"));
            var test = Obj("Canvas-Test").transform;
            Wired<Reset>("ResetButton", test, "リセット", c => c.OnResetButton);
            Wired<Unlock>("UnlockButton", test, "アンロック", c => c.OnUnlockButton);
            Wired<TestButton>("TestButton", test, "テスト", c => c.OnTestButton);
        }

        static void Chart()
        {
            var dialogCanvas = Managers();
            var canvas = Obj("ChartCanvas").transform;
            var group = Obj("Tabs", canvas).AddComponent<ToggleGroup>();
            var tabs = new[] { "事件編", "欠片編", "特別編" }.Select((label, i) =>
            {
                var toggle = Obj("Tab" + i, group.transform).AddComponent<Toggle>();
                Text("Text", toggle.transform, label);
                toggle.group = group;
                toggle.isOn = i == 0;
                return toggle;
            }).ToList();
            var contents = Enumerable.Range(0, 3).Select(i => Obj($"Tab{i}Scroll", canvas).AddComponent<ScrollRect>()).ToList();

            Text header1 = null, condition1 = null, header2 = null, condition2 = null;
            var chapters = new GameObject[36];
            foreach (var n in ChartManager.NormalChapters.Append(9)) chapters[n] = ChapterRow(n, contents[0].transform);
            foreach (var n in ChartManager.PieceChapters) chapters[n] = ChapterRow(n, contents[1].transform);
            for (var n = 10; n <= 23; n++)
            {
                if (n == 10)
                {
                    header1 = Text("SPHeader1Title", contents[2].transform, "？？？？？？？");
                    condition1 = Text("SPHeader1Condition", contents[2].transform, "事件編をすべてクリアすると解禁されます");
                }
                if (n == 16)
                {
                    header2 = Text("SPHeader2Title", contents[2].transform, "？？？？？？？");
                    condition2 = Text("SPHeader2Condition", contents[2].transform, "事件編・欠片編・おきつねさまをすべてクリアすると解禁されます");
                }
                chapters[n] = ChapterRow(n, contents[2].transform);
            }

            var manager = Obj("ChartManager");
            Add<ChartManager>(manager, ("_audioSource", manager.AddComponent<AudioSource>()), ("_tabChangeClip", new AudioClip { name = "tab" }),
                ("MainChapter", chapters.Take(10).ToArray()), ("SpecialChapter", chapters.Skip(10).Take(14).ToArray()),
                ("PiceChapter", chapters.Skip(24).ToArray()), ("_canvas", dialogCanvas), ("_toggleList", tabs), ("_contentsList", contents),
                ("_txtFooter", Text("Footer", canvas)), ("_txtAchievement", Text("Achievement", canvas)),
                ("_txtSPHeader1Title", header1), ("_txtSPHeader1Condition", condition1),
                ("_txtSPHeader2Title", header2), ("_txtSPHeader2Condition", condition2));

            Set(Wired<CloseScene>("CloseButton", canvas, "閉じる", c => c.OnCloseScene), "_sceneName", "chart_New");

            var story = Obj("StoryToggle", canvas);
            var storyToggle = story.AddComponent<Toggle>();
            story.AddComponent<Image>().sprite = Sprite("story_unselected");
            var myStory = Image("MyStoryView", canvas, Sprite("my_story"), false).gameObject;
            var change = Add<EventStoryChange>(story, ("SelectedButton", Sprite("story_selected")), ("UnSelectedButton", Sprite("story_unselected")),
                ("MyStoryView", myStory), ("OtherStoryView", Image("OtherStoryView", canvas, Sprite("other_story")).gameObject), ("toggleGroup", group));
            storyToggle.onValueChanged.AddListener(change.OnStoryToggle);
        }

        /// <summary>One chapter of the chart: its button and EventChart, title, and the marks its chapter has.</summary>
        static GameObject ChapterRow(int n, Transform parent)
        {
            var row = Obj("Chapter" + n, parent);
            var fields = new List<(string, object)> { ("_button", row.AddComponent<Button>()), ("_txtTitle", Text("Title", row.transform)) };
            if (n <= 8)
            {
                fields.Add(("_txtClear", Text("Clear", row.transform, "CLEAR")));
                fields.Add(("_txtDeadEnd", Text("DeadEnd", row.transform, "DEAD END")));
                fields.Add(("_imgCharacter", Image("Character", row.transform, Sprite("character" + n))));
            }
            var condition = ChartManager.PieceReleaseConditions.Find(c => c.ChapterNumber == n);
            if (condition != null)
            {
                var text = condition.IsClearCondition() ? "事件編をすべてクリアする" : $"チャプター{condition.DeadEndChapterNumber}でデッドエンドに到達する";
                var label = Text("Condition", row.transform, text);
                label.color = ChartManager.TitleColor;
                fields.Add(("_txtCondition", label));
            }
            Add<EventChart>(row, fields.ToArray());
            return row;
        }

        static void Kioku()
        {
            var dialogCanvas = Managers();
            var engineObject = Obj("AdvEngine");
            var engine = engineObject.AddComponent<AdvEngine>();
            var starter = Add<AdvEngineStarter>(engineObject, ("engine", engine));
            engineObject.AddComponent<SampleCustomCommand>();
            var title = Add<UtageUguiTitle>(Obj("Title", null, false), ("engine", engine));
            Text("Text", title.transform, "タイトル");
            var autoStart = Obj("AutoStartTitle");
            Text("Text", autoStart.transform, "タップでスタート");
            Add<AutoStartGame>(autoStart, ("title", Add<UtageUguiTitle>(autoStart, ("engine", engine))), ("timeLimit", 3f));
            var loadWait = Obj("LoadWait", null, false).AddComponent<UtageUguiLoadWait>();
            var mainGame = Add<UtageUguiMainGame>(Obj("MainGame"), ("engine", engine));
            Add<CallScenario>(Obj("CallScenario"), ("_mainGame", mainGame));

            var red = Obj("RedWindow");
            var redWindow = red.AddComponent<RedWindow>();
            var filter = Obj("CanvasPopupFilter", red.transform, false);
            var popup = Obj("Popup", filter.transform);
            Text("Question", popup.transform, "これが答えですか？");
            Button("YesButton", popup.transform, "はい", redWindow.OnYesButton);
            Button("NoButton", popup.transform, "いいえ", redWindow.OnNoButton);
            Fill(redWindow, ("Engine", engine), ("MainGame", mainGame), ("DefaultWindowObject", Image("DefaultWindow", red.transform, Sprite("window_normal")).gameObject),
                ("RedWindowObject", Image("RedMessageWindow", red.transform, Sprite("window_red"), false).gameObject), ("Popup", popup),
                ("CanvasPopupFilter", filter), ("animator", red.AddComponent<Animator>()),
                ("MessageWindowButton", MessageWindowButton(red.transform, redWindow)));

            var chapter = Obj("ChapterStart");
            var panel = Obj("ChapterPanel", chapter.transform, false);
            var chapterStart = Add<ChapterStart>(chapter, ("Panel", panel), ("ChapterName", Text("ChapterName", panel.transform)),
                ("ChapterTitle", Text("ChapterTitle", panel.transform)), ("animator", chapter.AddComponent<Animator>()));
            var location = Obj("LocationName");
            var nameText = Obj("LocationNameText", location.transform, false);
            Text("Text", nameText.transform);
            var locationName = Add<LocationName>(location, ("LocationButton", Image("LocationButton", location.transform, Sprite("location_button")).gameObject),
                ("NameTextObject", nameText), ("animator", location.AddComponent<Animator>()));

            var hintManager = Obj("HintManager").AddComponent<HintManager>();
            var hintButton = Button("HintButton", null, null, hintManager.OnHintButton);
            var buttonImage = hintButton.gameObject.AddComponent<Image>();
            HintManagerFields(hintManager, hintButton, dialogCanvas, buttonImage);
            buttonImage.sprite = HintButtonSprites[0];

            var receiver = Obj("UtageRecieveMessage");
            var hintIcon = Add<HintIcon>(receiver, ("icon", Image("HintIconImage", receiver.transform, null).gameObject),
                ("HideColor", new Color(1, 1, 1, 0)), ("ShowColor", Color.white));
            var inputField = Obj("InputField", null, false).AddComponent<InputField>();
            inputField.gameObject.AddComponent<Image>().sprite = Sprite("input_field");
            Add<UtageRecieveMessage>(receiver, ("engine", engine), ("_enginStarter", starter), ("_title", title), ("_loadWait", loadWait),
                ("RedWindowComponent", redWindow), ("ChapterStartComponent", chapterStart), ("LocationNameComponent", locationName),
                ("ChangeSceneComponent", Obj("ChangeScene").AddComponent<ChangeScene>()), ("HintIconComponent", hintIcon), ("_inputField", inputField));
            engine.sendMessageTarget = receiver;

            var grayOut = Obj("CharacterGrayOutController");
            grayOut.AddComponent<AdvCharacterGrayOutController>();
            grayOut.AddComponent<SampleCharacterGrayOutControllerRecieveMessage>();
            Set(Wired<SampleJumpButton>("JumpButton", null, "ジャンプ", c => c.OnClickJump), "scenarioLabel", "*テスト");
            Add<SampleCheckUnity56Newer>(Obj("SampleCheckUnity56Newer"), ("engine", engine));
        }

        static GameObject MessageWindowButton(Transform parent, RedWindow redWindow)
        {
            var button = Button("MessageWindowButton", parent, null, redWindow.TapedAnswerWindow, false);
            button.gameObject.AddComponent<Image>().sprite = Sprite("message_window");
            return button.gameObject;
        }

        static readonly Sprite[] HintButtonSprites = Sprites("hint_button0", "hint_button1");

        static GameObject HintManagerFields(HintManager manager, Button hintButton, Transform dialogCanvas, Image buttonImage)
        {
            var label = Text("Label", hintButton.transform, "ヒントを見る");
            var panel = Obj("HintPanel", null, false);
            Fill(manager, ("HintPanel", panel), ("ChapterName", Text("ChapterName", panel.transform)), ("Message", Text("Message", panel.transform)),
                ("ButtonLabel", label), ("HintTitleImage", Image("HintTitle", panel.transform, Sprite("hint_title"))), ("SpriteAnswer", Sprite("answer_title")),
                ("ButtonHint", hintButton), ("_dialogCanvas", dialogCanvas), ("ButtonImage", buttonImage), ("HintButtonImages", HintButtonSprites.ToList()));
            return panel;
        }

        static void DeadEndScene()
        {
            var dialogCanvas = Managers();
            var hintManager = Obj("HintManager").AddComponent<HintManager>();
            var hintButton = Button("HintButton", null, null);
            var panel = HintManagerFields(hintManager, hintButton, dialogCanvas, null);
            Add<DeadEnd>(Obj("DeadEnd"), ("ChapterLabel", Text("ChapterLabel", null)), ("Message", Text("Message", null)),
                ("ButtonLabel", hintButton.GetComponentInChildren<Text>()), ("ButtonHint", hintButton),
                ("HintPanel", panel), ("HintManager", hintManager));
            var eventDeadEnd = Obj("EventDeadEnd").AddComponent<EventDeadEnd>();
            Button("TitleButton", null, "タイトルへ", eventDeadEnd.OnTitleButton);
            Button("RetryButton", null, "リトライ", eventDeadEnd.OnRetry);
        }

        static void EndRoll()
        {
            Managers();
            var endRoll = Obj("EndRoll");
            Text("Credits", endRoll.transform, "スタッフロール");
            Add<EndRollManager>(endRoll, ("_animator", endRoll.AddComponent<Animator>()));
        }

        static void Museum()
        {
            var dialogCanvas = Managers();
            var canvas = Obj("MuseumCanvas").transform;
            var contents = Obj("Contents", Obj("Scroll", canvas).AddComponent<ScrollRect>().transform).transform;
            var panelObject = Obj("MuseumPanel", canvas, false);
            var panel = Add<MuseumPanel>(panelObject, ("_buttonClose", Button("PanelCloseButton", panelObject.transform, "閉じる")),
                ("_imageGraphics", Image("PanelImage", panelObject.transform, null)));
            Add<MuseumManager>(Obj("MuseumManager"), ("_contentsParent", contents), ("_museumRowPrefab", _museumRowPrefab), ("_museumPanel", panel),
                ("_imageList", Enumerable.Range(0, 6).Select(i => Sprite("museum" + i)).ToList()), ("_dialogParent", dialogCanvas),
                ("_canvas", dialogCanvas), ("_txtFooter", Text("Footer", canvas)));
            Set(Wired<CloseScene>("CloseButton", canvas, "閉じる", c => c.OnCloseScene), "_sceneName", "museum");
        }
    }
}
