// The start: does the Unity host's part and no more. It declares the build's scenes (the stand-in
// of scene data), makes the GameCore prefab and the project context, then runs the player loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Zenject;

namespace Player
{
    public static partial class GameHost
    {
        /// <summary>The managers PhoenixInstaller binds plus the ones the code looks up on "GameCore(Clone)".</summary>
        static readonly Type[] GameCoreComponents =
        {
            typeof(NetworkManager), typeof(AccountManager), typeof(GameManager), typeof(SceneController),
            typeof(AudioController), typeof(AdsManager), typeof(AnalyticsManager), typeof(GameInputController),
            typeof(CaldeZa.PhoenixSDK), typeof(SaveManager), typeof(CloudSaveManager), typeof(FacebookManager),
            typeof(WebviewManager), typeof(IAPManager), typeof(PushNotificationManager), typeof(ServicesManager),
            typeof(AndroidPermissionGranter),
        };

        /// <summary>Prefab fields typed as the abstract dialog base: which dialog each names, as the scenes set them.</summary>
        static readonly Dictionary<string, Type> DialogPrefabs = new Dictionary<string, Type>
        {
            { "prefabAgeGate", typeof(AgeGateGG) }, { "prefabSetting", typeof(DialogSettings) },
            { "prefabDialogSettings", typeof(DialogSettings) }, { "prefabEmail", typeof(DialogSendMessage) },
            { "prefabLeaderBoard", typeof(DialogLeaderBoards) }, { "prefabStartGame", typeof(DialogStartGame) },
            { "prefabSaveLoad", typeof(DialogSaveLoad) }, { "prefabDialogSaveLoad", typeof(DialogSaveLoad) },
            { "prefabLoadingAd", typeof(DialogLoadingAd) }, { "mPrefabDialogLoadingAd", typeof(DialogLoadingAd) },
            { "prefabSignIn", typeof(DialogLogin) }, { "prefabRemoveAds", typeof(DialogRemoveAds) },
            { "prefabDorbetorForever", typeof(DialogDorbetorForever) }, { "prefabSubscribeNews", typeof(DialogSubscribeNews) },
            { "prefabDialogControl", typeof(DialogControls) }, { "prefabDialog2Buttons", typeof(Dialog2Buttons) },
            { "prefabDialogPause", typeof(DialogPause) }, { "prefabDialogMultiplayer", typeof(DialogMultiplayer) },
            { "prefabDialogCreateJoin", typeof(DialogCreateJoinHost) }, { "prefabRemoveAdsDescDialog", typeof(DialogRemoveDescAds) },
            { "mPrefabRemoveAdsDescDialog", typeof(DialogRemoveDescAds) },
        };
        static readonly Dictionary<Type, GameObject> dialogAssets = new Dictionary<Type, GameObject>();

        public static GameObject GameCorePrefab { get; private set; }

        /// <summary>Starts the game as the device would: project context, then the first scene.</summary>
        public static void Boot()
        {
            Engine.Reset();
            ProjectContext.Reset();
            dialogAssets.Clear();
            SceneFiller.Preset = Preset;
            Engine.AddScene("Splash", BuildSplash);
            Engine.AddScene("MainMenu", BuildMainMenu);
            Engine.AddScene("Loading", () => new GameObject("Loading", typeof(LoadingScene)));
            Engine.AddScene("Game", BuildGame);

            GameCorePrefab = Engine.MakePrefab("GameCore", GameCoreComponents);
            var context = new GameObject("ProjectContext");
            UnityEngine.Object.DontDestroyOnLoad(context);
            var installer = context.AddComponent<PhoenixInstaller>();
            installer.gameCore = GameCorePrefab;
            ProjectContext.Install(installer);
            SceneFiller.Fill(GameCorePrefab); // after the bindings: the [Inject] fields they serve stay to injection
            Engine.LoadNow(0);
            Engine.Frame();
        }

        static object Preset(Component owner, FieldInfo field)
        {
            // The GameCore prefab cannot hold the play scene's objects: those references start empty.
            if (owner.transform.root.gameObject == GameCorePrefab && (field.FieldType == typeof(PhoenixManager)
                || typeof(InControl.TouchControl).IsAssignableFrom(field.FieldType))) return SceneFiller.LeaveEmpty;
            // AdsManager keeps the dialogs it opens at run time there, not prefabs.
            if (owner is AdsManager && (field.Name == "dialogLoading" || field.Name == "dialogConfirm")) return SceneFiller.LeaveEmpty;
            var preset = DialogField(owner, field);
            if (preset != null) return preset;
            if (!DialogPrefabs.TryGetValue(field.Name, out var type) || !field.FieldType.IsAssignableFrom(type)) return null;
            return DialogAsset(type);
        }

        /// <summary>A scene's root canvas, tagged as the code expects.</summary>
        static GameObject Canvas(params Type[] components)
        {
            var root = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            root.tag = "Canvas";
            foreach (var c in components) root.AddComponent(c);
            return root;
        }

        static void BuildSplash()
        {
            var root = Canvas(typeof(SplashScene), typeof(SceneOpener), typeof(DialogOpener));
            var logo = Engine.AddChild(root, "Logo", typeof(Logo)).GetComponent<Logo>();
            var splash = root.GetComponent<SplashScene>();
            splash.logo = logo;
            logo.SplashScene = splash;
        }

        static void BuildMainMenu()
        {
            var root = Canvas(typeof(MainMenuScene), typeof(SceneOpener), typeof(DialogOpener), typeof(MainMenuAnimator));
            var menu = root.GetComponent<MainMenuScene>();
            menu.sceneOpener = root.GetComponent<SceneOpener>();
            menu.webviewNews = Engine.AddChild(root, "webviewNews");
            Engine.AddChild(menu.webviewNews, "NewsWebview");
            Engine.AddChild(menu.webviewNews, "IconLoading");
            menu.webviewNews.SetActive(false);
            var slides = Engine.AddChild(root, "SlideShow", typeof(SlideShowController), typeof(VideoController), typeof(MediaPlayerCtrl));
            var video = slides.GetComponent<VideoController>();
            video.scene = menu;
            video.mediaPlayer = slides.GetComponent<MediaPlayerCtrl>();
            video.movieName = "MainMenu.mp4";
            slides.GetComponent<SlideShowController>().videoController = video;
            slides.GetComponent<SlideShowController>().allSprites = new[] { Resources.Load<Sprite>("Slides/1"), Resources.Load<Sprite>("Slides/2") };   // the pages the slideshow turns
            // The Start button and its localized label, wired as the inspector wires it.
            var start = Engine.AddChild(root, "btnStart", typeof(Button));
            start.GetComponent<Button>().onClick.AddListener(menu.OnBtnStartClicked);
            Engine.AddChild(start, "label", typeof(Text), typeof(LocalizedText)).GetComponent<LocalizedText>().keyValue = "_MAIN_MENU_START";
            // The version label hides the log switch (seven taps); the console logo follows the country.
            var version = Engine.AddChild(root, "Version", typeof(Text), typeof(buildVersion), typeof(EnableDebugLog), typeof(Button));
            version.GetComponent<Button>().onClick.AddListener(version.GetComponent<EnableDebugLog>().OnClick);
            var logo = Engine.AddChild(root, "ConsoleLogo", typeof(Image), typeof(ConsoleLogoLocalizer)).GetComponent<ConsoleLogoLocalizer>();
            logo.region = new[] { new ConsoleLogoLocalizer.Region { countryCode = "JP", logo = Resources.Load<Sprite>("Logos/logo_jp") } };
            var animator = root.GetComponent<MainMenuAnimator>();
            animator.mainMenu = menu;
            animator.slideShow = slides.GetComponent<SlideShowController>();
            Controls(root); // the controls editor in the menu's settings reads its layout
        }

        /// <summary>The on-screen controls object (game and menu): its layout, with the two controller styles (8-way, modern) the saved style indexes.</summary>
        static ControlLayoutManager Controls(GameObject root)
        {
            var layout = Engine.AddChild(root, "Controls", typeof(ControlLayoutManager), typeof(InControl.TouchManager)).GetComponent<ControlLayoutManager>();
            layout.controllerStyles = new[] { new ControlLayoutManager.ControllerStyle(), new ControlLayoutManager.ControllerStyle() };
            return layout;
        }

        static void BuildGame()
        {
            var root = Canvas(typeof(PlayGameScene), typeof(SceneOpener), typeof(DialogOpener));
            var play = root.GetComponent<PlayGameScene>();
            play.sceneOpener = root.GetComponent<SceneOpener>();
            var phoenix = Engine.AddChild(root, "PhoenixManager", typeof(PhoenixManager));
            play.phoenixManager = phoenix.GetComponent<PhoenixManager>();
            play.phoenixManager.mainTexture = Engine.AddChild(phoenix, "Screen", typeof(RawImage)).GetComponent<RawImage>();
            play.phoenixManager.txtFPS = Engine.AddChild(phoenix, "FPS", typeof(Text)).GetComponent<Text>();
            play.controlLayoutManager = Controls(root);
            // The rewind pie's mesh holder.
            play.dialogRewind = Engine.AddChild(root, "DialogRewind", typeof(DialogRewind)).GetComponent<DialogRewind>();
            play.dialogRewind.m_CooldownObject = Engine.AddChild(play.dialogRewind.gameObject, "m_CooldownObject", typeof(MeshFilter));
            // The feedback web view opens only on demand (else the back key closes it instead of pausing).
            play.webviewFeedback = Engine.AddChild(root, "webviewFeedback");
            play.webviewFeedback.SetActive(false);
        }

        // ---------- what the player prints ----------
        /// <summary>The active UI of every loaded scene and DontDestroyOnLoad, and the open dialog stack.</summary>
        public static string Screen()
        {
            var sb = new StringBuilder();
            sb.AppendLine("== scene " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            foreach (var root in Engine.Roots().Where(r => r.activeInHierarchy)) Print(sb, root.transform, 0);
            var scene = UnityEngine.Object.FindObjectOfType<SceneController>()?.CurrentGameScene;
            var stack = scene == null ? null : typeof(BaseGameScene).GetField("dStack", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(scene) as Stack<BaseGameDialog>;
            sb.AppendLine("dialogs: " + (stack == null || stack.Count == 0 ? "(none)" : string.Join(" > ", stack.Reverse().Select(d => d ? d.name : "?"))));
            return sb.ToString();
        }

        static void Print(StringBuilder sb, Transform t, int depth)
        {
            if (!t.gameObject.activeInHierarchy) return;
            var parts = t.gameObject.GetComponents<Component>().Select(UIHost.Describe).Where(s => !string.IsNullOrEmpty(s));
            if (t.gameObject.hideFlags != HideFlags.None) return;
            sb.Append(' ', depth * 2).Append(t.gameObject.name);
            var games = t.gameObject.GetComponents<MonoBehaviour>().Where(m => m.GetType().Namespace == null).Select(m => m.GetType().Name).ToList();
            if (games.Count > 0) sb.Append(" <").Append(string.Join(",", games)).Append('>');
            foreach (var p in parts) sb.Append(' ').Append(p.Replace("\n", "\\n"));
            sb.AppendLine();
            foreach (Transform c in t) Print(sb, c, depth + 1);
        }

        /// <summary>An active object by path or by name anywhere in the loaded scenes; "&lt;name or path&gt; #n" is the
        /// n-th of several such active objects, in the order `screen` prints them.</summary>
        public static GameObject FindActive(string nameOrPath)
        {
            var mark = nameOrPath.LastIndexOf(" #", StringComparison.Ordinal);
            if (mark > 0 && int.TryParse(nameOrPath.Substring(mark + 2), out var nth))
            {
                var path = nameOrPath.Substring(0, mark).Trim().Split('/');
                var all = new List<GameObject>();
                foreach (var root in Engine.Roots())
                    Engine.Walk(root.transform, t => t.gameObject.activeInHierarchy, t => { if (PathEndsAt(t, path)) all.Add(t.gameObject); });
                return nth >= 1 && nth <= all.Count ? all[nth - 1] : null;
            }
            var go = GameObject.Find(nameOrPath);
            if (go != null) return go;
            GameObject found = null;
            foreach (var root in Engine.Roots())
                Engine.Walk(root.transform, t => t.gameObject.activeInHierarchy, t => { if (t.gameObject.name == nameOrPath) found = t.gameObject; });
            return found;
        }

        static bool PathEndsAt(Transform t, string[] path)
        {
            for (int i = path.Length - 1; i >= 0; i--, t = t.parent)
                if (t == null || t.gameObject.name != path[i]) return false;
            return true;
        }
    }
}
