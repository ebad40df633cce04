/*
 * Supplies the helpers the job tests share and checks the main menu's own jobs. Menu opens a fresh
 * device straight to a loaded, tappable main menu and reads the scene's private dialog stack by
 * reflection. It also waits for a dialog type to reach the top and signs in new players against
 * the server. Printed captures Console output while a test runs so lines can be counted. MenuTests
 * then covers launch set-up, starting a game, the rating and exit prompts, the menu video and
 * slides, cross-promotion, silent sign-in, the leaderboard, topic subscription, the first-launch
 * offer, the newsletter, localized labels and the debug-log switch.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using GooglePlayGames;
using MyClasses;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>What the job tests share: the main menu of a device that has launched before, the open dialogs, the texts.</summary>
    static class Menu
    {
        /// <summary>
        /// Null when no SceneController is present, so every helper built on it has to handle a
        /// missing scene.
        /// </summary>
        internal static BaseGameScene Scene => Object.FindObjectOfType<SceneController>()?.CurrentGameScene;

        /// <summary>The scene's dialog stack, top first, as the player's screen lists it.</summary>
        internal static BaseGameDialog[] Dialogs => Scene == null ? new BaseGameDialog[0]
            : ((Stack<BaseGameDialog>)typeof(BaseGameScene).GetField("dStack", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Scene)).ToArray();
        /// <summary>
        /// Looks only at the top, so a dialog of type T lying lower in the stack still yields null.
        /// </summary>
        internal static T Top<T>() where T : BaseGameDialog => Dialogs.FirstOrDefault() as T;
        internal static T WaitTop<T>(string what = null) where T : BaseGameDialog
        {
            World.RunUntil(() => Top<T>() != null, 5, what ?? typeof(T).Name);
            return Top<T>();
        }
        /// <summary>Whether the scene takes taps: its load has ended (SceneController turns the input module back on).</summary>
        internal static bool Taps => UnityEngine.EventSystems.EventSystem.current?.GetComponent<UnityEngine.EventSystems.StandaloneInputModule>()?.enabled == true;
        internal static string L(string key) => MyLocalizationManager.LoadKey(key);

        /// <summary>A fresh device that answered the location question and saw the first-launch offer before
        /// (prefs may set more), started as the player starts it and taken to the main menu.</summary>
        internal static MainMenuScene Open(Action prefs = null)
        {
            World.Server(); World.NewDevice();
            PlayerPrefs.SetInt(GameConfigs.KEY_SHOULD_ASK_FOR_LOCATION_PERMISSION, 0);
            PlayerPrefs.SetInt("key_age_avaliable", 1);
            // The hook runs after the two defaults, so a test can delete or override them, as the
            // first-launch tests do.
            prefs?.Invoke();
            Player.GameHost.Boot();
            // The menu is ready only when it is loaded and taps are accepted.
            World.RunUntil(() => Scene is MainMenuScene { IsLoaded: true } && Taps, 5, "main menu");
            return (MainMenuScene)Scene;
        }

        /// <summary>Signs in with Play Games (as the settings row does, or by that tap), as a new player of that role on the
        /// backend; returns the player's id.</summary>
        internal static string SignIn(int role = 0, Action tap = null)
        {
            // Each call makes a new id, p followed by the first 10 hex digits of a new GUID, so
            // every sign-in is a new player.
            var player = "p" + Guid.NewGuid().ToString("N").Substring(0, 10);
            World.Server().Store.Player(player).Role = role;
            // Play Games is signed out first so the sign-in that follows starts from no session.
            PlayGamesPlatform.Instance.SignOut();
            var before = Environment.GetEnvironmentVariable("GAME_PLAYER");
            // GAME_PLAYER carries the chosen id for the length of the sign-in; the finally block
            // restores the previous value even when the wait times out.
            Environment.SetEnvironmentVariable("GAME_PLAYER", player);
            try
            {
                (tap ?? (() => ServicesManager.Instance.PlatformSignin(null)))();
                // Sign-in counts as done only once the player is authenticated and the loading
                // dialog has gone.
                World.RunUntil(() => AccountManager.Instance.IsAuthenticated && GameManager.mLoadingDialog == null, 5, "sign-in");
            }
            finally { Environment.SetEnvironmentVariable("GAME_PLAYER", before); }
            return player;
        }
    }

    /// <summary>What the game prints while a test runs: its log and the device stand-ins' lines.</summary>
    sealed class Printed : TextWriter
    {
        /// <summary>
        /// The writer in place when capture starts is restored on dispose, and every write is also
        /// forwarded to it so output still reaches the console.
        /// </summary>
        readonly TextWriter was = Console.Out;
        readonly StringBuilder text = new StringBuilder();
        public Printed() { Console.SetOut(this); }
        public override Encoding Encoding => Encoding.UTF8;
        /// <summary>
        /// The lock keeps writes from several threads, and reads through ToString, from running
        /// inside the buffer at the same time.
        /// </summary>
        public override void Write(char value) { lock (text) text.Append(value); was.Write(value); }
        public override void Write(string value) { lock (text) text.Append(value); was.Write(value); }
        /// <summary>
        /// Array writes go through the string overload, so each path appends exactly once.
        /// </summary>
        public override void Write(char[] buffer, int index, int count) => Write(new string(buffer, index, count));
        public override string ToString() { lock (text) return text.ToString(); }
        /// <summary>Lines holding that text (whole: lines that are that text, after the prefix in brackets).</summary>
        public int Count(string text, bool whole = false) => ToString().Split('\n').Count(l => whole ? l.TrimEnd().EndsWith("] " + text) : l.Contains(text));
        /// <summary>
        /// Console output returns to the saved writer; tests rely on using so this runs even when
        /// an assertion fails.
        /// </summary>
        protected override void Dispose(bool disposing) { Console.SetOut(was); base.Dispose(disposing); }
    }

    /// <summary>The main menu's jobs as the player reaches them (ids of ../shared/inventory/JOBS.md).</summary>
    public class MenuTests
    {
        static string L(string key) => Menu.L(key);
        /// <summary>
        /// Compares against Engine.ActiveScene, so it detects a scene change such as reaching
        /// Loading.
        /// </summary>
        static bool InScene(string name) => Engine.ActiveScene.name == name;

        [Theory]   // M1; an update pending stops the set-up
        [InlineData(false)]
        [InlineData(true)]
        public void MenuSetUpStoresTheFpsCapAndShowsTheNoAdsDotUnlessAnUpdateIsPending(bool update)
        {
            var server = World.Server();
            server.MinVersion = update ? 11 : 0;   // the game is version 10: a launch after one that learned of the update
            try
            {
                var menu = Menu.Open(() => PlayerPrefs.SetInt(GameConfigs.KEY_IS_NEW_VERSION_AVAILABLE, update ? 1 : 0));
                Assert.False(GameInputController.Instance.enabled);
                // PlayerPrefs.GetInt returns 0 for a missing key, so 0 means set-up stopped before
                // the cap was stored.
                Assert.Equal(update ? 0 : 3, PlayerPrefs.GetInt("key_fps_cap"));
                Assert.True(update || menu.btnNoAds.interactable && menu.alertNoAds.activeSelf && menu.moreGamesButton.activeSelf);
            }
            finally { server.MinVersion = 0; }
        }

        [Theory]   // M3; offline the game starts at once
        [InlineData(true)]
        [InlineData(false)]
        public void StartShowsTheInterstitialThenLoadsTheGameOrOfflineStartsAtOnce(bool online)
        {
            var menu = Menu.Open();
            // Waiting for the preload means the online case has a ready ad to show.
            World.RunUntil(() => Object.FindObjectOfType<AdsManager>().IsInterstitialLoaded, 3, "preloaded interstitial");
            Application.NetworkOn = online;
            using var log = new Printed();
            menu.OnBtnStartClicked();
            World.RunUntil(() => InScene("Loading"), 5, "the Loading scene");
            // Online, the ad is shown and dismissed before Loading; offline, no dismissal is
            // printed at all.
            Assert.Equal(online ? 1 : 0, log.Count("ad mopub interstitial dismissed"));
        }

        [Fact]   // M4, with its 1 s lock
        public void WithASaveStartOpensTheStartGameDialogWhoseNewGameWaitsOutTheLock()
        {
            var menu = Menu.Open();
            // A file at slot 0's path makes a saved game exist, so Start opens the start-game
            // dialog.
            File.WriteAllBytes(GameSave.Instance.GetSlotPath(0), new byte[16]);   // a game saved before
            menu.OnBtnStartClicked();
            var start = Menu.WaitTop<DialogStartGame>();
            start.OnSinglePlayClicked();
            // At 0.5 s into the 1 s lock, the first tap has done nothing and the dialog is still
            // on top.
            Engine.Run(0.5f);
            Assert.Same(start, Menu.Top<DialogStartGame>());
            // Another 0.6 s brings the total to 1.1 s, past the lock, so the second tap starts a
            // new game with no save file selected.
            Engine.Run(0.6f);
            start.OnSinglePlayClicked();
            World.RunUntil(() => InScene("Loading"), 5, "the Loading scene");
            Assert.Null(GameSave.Instance.CurFilePath);
        }

        [Theory]   // M5; once rated, never asked again
        [InlineData(false)]
        [InlineData(true)]
        public void SecondLaunchAsksForARatingAndRateOpensTheStoreThenTheGame(bool rated)
        {
            // AppOpen 1 marks this as the second launch; HasRated decides whether the rating
            // prompt appears.
            var menu = Menu.Open(() => { PlayerPrefs.SetInt("AppOpen", 1); PlayerPrefs.SetInt("HasRated", rated ? 1 : 0); });
            using var log = new Printed();
            menu.OnBtnStartClicked();
            var ask = Menu.Top<Dialog2Buttons>();
            Assert.Equal(rated, ask == null);
            if (!rated)
            {
                Assert.Equal(L("_RATE_APP_TITLE"), ask.txtTitle.text);
                ask.OnButtonYesClicked();
            }
            World.RunUntil(() => InScene("Loading"), 5, "the Loading scene");
            // Rating raises RateUsCount to 1 and stores HasRated 1; if already rated, the count
            // stays 0 and HasRated keeps its 1.
            Assert.Equal((rated ? 0 : 1, 1), (PlayerPrefs.GetInt("RateUsCount"), PlayerPrefs.GetInt("HasRated")));
            Assert.Equal(rated ? 0 : 1, log.Count("open url market://details?id="));
        }

        [Fact]   // M6; a dialog in front is closed first
        public void BackKeyClosesTheDialogInFrontThenAsksToExitAndYesEndsTheApp()
        {
            Menu.Open().OnBtnSettingsClicked();
            // The first back key only closes settings; the stack must be empty before the next
            // press asks to exit.
            Input.Press(KeyCode.Escape);
            Engine.Frame();
            Assert.Empty(Menu.Dialogs);
            using var log = new Printed();
            Input.Press(KeyCode.Escape);
            Engine.Frame();
            var exit = Menu.Top<Dialog2Buttons>();
            Assert.Equal(L("_DIALOG_TITLE_EXIT_GAME"), exit.txtTitle.text);
            exit.OnButtonYesClicked();
            // Yes moves the task to the back and kills the process, and each is printed once.
            Assert.Equal(1, log.Count("moveTaskToBack(true)"));
            Assert.Equal(1, log.Count("android.os.Process.killProcess("));
        }

        [Fact]   // M7; a video error stops the playing state and the slides turn; the highlight is heard; a click listener hears the release
        public void MenuLoopsItsVideoAndPlaysTheAnimationSoundsUntilTheVideoFails()
        {
            // Capture starts before the menu opens, so the first video play line is counted.
            using var log = new Printed();
            Menu.Open();
            var video = Object.FindObjectOfType<VideoController>();
            Assert.Equal(1, log.Count("video play MainMenu.mp4"));
            Assert.True(video.IsPlaying && video.Loop);
            var animator = Object.FindObjectOfType<MainMenuAnimator>();
            animator.PlayFlySfx();
            // The fly sound plays through an AudioElement whose source holds the animator's flySfx
            // clip.
            Assert.Contains(Object.FindObjectsOfType<AudioElement>(), e => e.IsPlaying && e.audioSource.clip == animator.flySfx);
            video.mediaPlayer.OnVideoError(default, default);   // the video plugin reports an error
            Assert.False(video.IsPlaying);
            var slides = Object.FindObjectOfType<SlideShowController>();
            // A short time per page lets the slide change within the wait.
            slides.timePerPage = 0.5f;
            animator.EnableSlideShow();
            World.RunUntil(() => slides.allSprites.Contains(slides.foregroundImage.sprite), 3, "the next slide");
            // The highlight replays the same file, hence a second play line, and its volume of 1
            // is read from MediaPlayerCtrl's private volume field.
            video.PlayMovie(VideoController.VideoMode.Highlight);
            World.RunUntil(() => log.Count("video play MainMenu.mp4") == 2, 1, "the highlight");
            Assert.Equal(1f, typeof(MediaPlayerCtrl).GetField("volume", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(video.mediaPlayer));
            var item = new GameObject("slide").AddComponent<SlideShowItem>();
            var heard = new List<SlideShowItem.PointerEvent>();
            item.itemClicked = (sender, evt, data) => heard.Add(evt);
            // One pointer event serves for both down and up, as a single press.
            var press = new UnityEngine.EventSystems.PointerEventData(null) { pointerId = 0 };
            item.OnPointerDown(press);
            item.OnPointerUp(press);
            Assert.Equal(new[] { SlideShowItem.PointerEvent.DOWN, SlideShowItem.PointerEvent.UP }, heard);
        }

        [Theory]   // A5; the first launch shows the offer instead
        [InlineData(false)]
        [InlineData(true)]
        public void LaterLaunchShowsTheCrossPromotionInTheMenuButTheFirstDoesNot(bool firstLaunch)
        {
            using var log = new Printed();
            Menu.Open(() => { PlayerPrefs.SetInt("AppOpen", 1); PlayerPrefs.SetInt("key_age_avaliable", firstLaunch ? 0 : 1); });   // 1: the age gate passed
            // An age key of 0 makes the launch a first one, which prints no cross-promotion line.
            Assert.Equal(firstLaunch ? 0 : 1, log.Count("ad tapdaq show interstitial main_menu", whole: true));
        }

        [Fact]   // A6; offline the retry dialog
        public void MoreGamesOfflineOffersARetryThatShowsTheMoreAppsPage()
        {
            var menu = Menu.Open();
            // Waits until more apps are ready, so the online retry can show them at once.
            World.RunUntil(() => Object.FindObjectOfType<AdsManager>().IsMoreAppsReady(), 3, "more apps loaded");
            Application.NetworkOn = false;
            using var log = new Printed();
            menu.OnBtnMoreGameClicked();
            var retry = Menu.Top<Dialog2Buttons>();
            Assert.Equal(L("_DIALOG_TITLE_NO_INTERNET"), retry.txtTitle.text);
            Application.NetworkOn = true;
            Engine.Run(1f);   // the button's 1 s lock
            retry.OnButtonYesClicked();
            Assert.Equal(1, log.Count("ad tapdaq show more apps", whole: true));
        }

        [Fact]   // L2; without a stored token the launch goes on signed out
        public void RelaunchSignsInSilentlyWithTheStoredToken()
        {
            // Saves and reloads prefs, then boots the same device again and returns the stored
            // access token once the menu is loaded and no server sign-in is in flight.
            static string Relaunch()
            {
                PlayerPrefs.Save(); PlayerPrefs.Reload();
                Player.GameHost.Boot();   // the same device starts again
                World.RunUntil(() => Menu.Scene is MainMenuScene { IsLoaded: true } && !ServicesManager.Instance.isSigningServer, 5, "main menu");
                return PlayerPrefs.GetString("phoenix_access_token");
            }
            AccountTests.SignIn();
            var first = PlayerPrefs.GetString("phoenix_access_token");
            // These are the same two defaults Menu.Open writes, so the relaunch skips the location
            // question and the first-launch offer.
            PlayerPrefs.SetInt(GameConfigs.KEY_SHOULD_ASK_FOR_LOCATION_PERMISSION, 0);
            PlayerPrefs.SetInt("key_age_avaliable", 1);
            var token = Relaunch();
            // The silent sign-in on relaunch replaces the token, and the server knows the new one.
            Assert.NotEqual(first, token);
            // The store's lock is held while its token table is read.
            lock (World.Server().Store.Lock) Assert.True(World.Server().Store.S.Tokens.ContainsKey(token));
            PlayGamesPlatform.Instance.SignOut(); Application.NetworkOn = false;   // a launch offline: the silent sign-in fails
            using (var log = new Printed())
            {
                PlayerPrefs.Save(); PlayerPrefs.Reload(); Player.GameHost.Boot();
                World.RunUntil(() => log.Count("play games sign-in failed") == 1, 5, "the silent sign-in");
                Engine.Run(0.5f);
                // Waiting 0.5 s after the failure confirms that no sign-in error dialog and no
                // exception line follow it.
                Assert.DoesNotContain(Menu.Dialogs, d => d is DialogConfirmation c && c.txtTitle.text == L("_DIALOG_TITLE_SIGN_IN_ERROR"));
                Assert.Equal(0, log.Count("[exception]"));
            }
            Application.NetworkOn = true;
            PlayerPrefs.DeleteKey("phoenix_access_token");
            // With the key deleted, PlayerPrefs.GetString returns its empty default, so no token
            // was stored on this launch.
            Assert.Equal("", Relaunch());
        }

        [Fact]   // L3
        public void SignInPromptFromTheNoAdsButtonSignsInAndTheButtonThenOffersRemoveAds()
        {
            var menu = Menu.Open();
            // Signed out, the no-ads button asks the player to sign in first.
            menu.OnNoAdsButtonClicked(null);
            var prompt = Menu.Top<Dialog2Buttons>();
            Assert.Equal(L("_DIALOG_TITLE_SIGN_IN_REQUIRED"), prompt.txtTitle.text);
            prompt.OnButtonYesClicked();
            World.RunUntil(() => AccountManager.Instance.IsAuthenticated && GameManager.mLoadingDialog == null, 5, "sign-in");
            lock (World.Server().Store.Lock)
                Assert.Equal(Social.localUser.id, World.Server().Store.S.Tokens[PlayerPrefs.GetString("phoenix_access_token")].PlayerId);
            menu.OnNoAdsButtonClicked(null);
            // Once signed in, the same button opens the remove-ads dialog.
            Assert.NotNull(Menu.WaitTop<DialogRemoveAds>());
        }

        [Fact]   // L6; with the Play Games session gone the board closes
        public void LeaderboardListsTheReportedScoreWithTheOwnRow()
        {
            var menu = Menu.Open();
            Menu.SignIn();
            ServicesManager.Instance.ReportScore(4321, null);   // as the pause menu reports a new best
            menu.OnBtnSocialClicked(null);
            var board = Menu.Top<DialogLeaderBoards>();
            // A row counts as the player's own when both its name text and its score text match.
            bool Mine(PlayerLeaderboards r) => r.mNameText.text == Social.localUser.userName && r.mScoreText.text == "4321";
            // The two matches are the player's entry in the list and the separate own row.
            World.RunUntil(() => board.GetComponentsInChildren<PlayerLeaderboards>().Count(Mine) == 2, 3, "the list and the own row");
            foreach (var tab in new[] { "btnFriends", "btnGlobals" })   // Friends, then Globals again before Friends has answered
                Player.GameHost.FindActive(tab).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Engine.Run(0.5f);
            Assert.Equal(2, board.GetComponentsInChildren<PlayerLeaderboards>().Count(Mine));
            board.OnCloseClicked();
            PlayGamesPlatform.Instance.SignOut();   // the device's Play Games session ends
            menu.OnBtnSocialClicked(null);
            Assert.Empty(Menu.Dialogs);
        }

        [Fact]   // N2; the same topic is not asked for again
        public void MenuSubscribesTheVersionAndPayerTopicsOnce()
        {
            using var log = new Printed();
            Menu.Open();
            World.RunUntil(() => PlayerPrefs.GetString("subscribe_user_pays") != "", 4, "the topics");
            Assert.StartsWith("App_Version_Android_", PlayerPrefs.GetString("subscribe_app_version"));
            Assert.Equal("Non_Payers", PlayerPrefs.GetString("subscribe_user_pays"));
            FirebaseSubscribeTopic.SubscribeUserPays();   // as a purchase asks again
            // The log was opened before the menu, so one line means the repeat call did not
            // subscribe again.
            Assert.Equal(1, log.Count("SubscribeToTopic Non_Payers"));
        }

        [Fact]   // P3; signed out, Buy asks to sign in and buys after it
        public void FirstLaunchOfferShowsTheStorePriceAndBuyAfterSigningIn()
        {
            // Deleting the age key makes this a first launch, which shows the offer.
            Menu.Open(() => PlayerPrefs.DeleteKey("key_age_avaliable"));
            var offer = Menu.WaitTop<DialogDorbetorForever>();
            var iap = Object.FindObjectOfType<IAPManager>();
            // The wait ends when the store price is known, and one frame then passes before the
            // texts are read.
            World.RunUntil(() => iap.GetPriceFromSKUDetails("RemoveAdsThisGame") != "InvalidValue", 3, "the store price");
            Engine.Frame();
            // The title is the localized format filled with the game title, in upper case.
            Assert.Equal(string.Format(L("_DORBETOR_FOREVER_TITLE"), AccountManager.Instance.GameTitle).ToUpper(), offer.title.text);
            Assert.Equal(string.Format(L("_DORBETOR_FOREVER_BUY_FOR"), iap.GetPriceFromSKUDetails("RemoveAdsThisGame")), offer.mBuyFor.GetComponentInChildren<UnityEngine.UI.Text>().text);
            // Showing the offer stores the age key as 1, the value later launches are opened with.
            Assert.Equal(1, PlayerPrefs.GetInt("key_age_avaliable"));
            using var log = new Printed();
            offer.OnButtonBuyPremiumClicked(true);
            var prompt = Menu.Top<Dialog2Buttons>();
            Assert.Equal(L("_DIALOG_TITLE_SIGN_IN_REQUIRED"), prompt.txtTitle.text);
            prompt.OnButtonYesClicked();
            // The purchase follows the sign-in prompt's Yes, with no second Buy tap.
            World.RunUntil(() => log.Count("billing purchase RemoveAdsThisGame") == 1, 5, "the purchase after sign-in");
        }

        [Fact]   // W6; an invalid address is refused
        public void ThirdLaunchOffersTheNewsletterAndAValidAddressSignsUp()
        {
            // AppOpen 2 makes this the third launch, on which Start offers the newsletter.
            var menu = Menu.Open(() => PlayerPrefs.SetInt("AppOpen", 2));
            menu.OnBtnStartClicked();
            var news = Menu.Top<DialogSubscribeNews>();
            news.OnPrivacyPolicyAgreementCheckBoxClicked();
            // Ticking the privacy-policy box enables OK.
            Assert.True(news.okButton.interactable);
            news.emailInputField.text = "fan@example";
            news.OnButtonOkClicked();
            // An address without a domain suffix is refused with an error text, and the
            // email-filled flag stays 0.
            Assert.Equal((L("_SUBSCRIBE_NEWS_EMAIL_INVALID"), 0), (news.txtError.text, PlayerPrefs.GetInt("key_email_filled")));
            news.emailInputField.text = "fan@example.com";
            news.OnButtonOkClicked();
            World.RunUntil(() => DialogSubscribeNews.HideSubscribeDialog, 5, "the sign-up answer");
            Assert.Equal(1, PlayerPrefs.GetInt("key_email_filled"));
            // The server's subscriber list holds an entry ending with a slash and the typed
            // address.
            lock (World.Server().Store.Lock) Assert.Contains(World.Server().Store.S.Subscribers, s => s.EndsWith("/fan@example.com"));
        }

        [Theory]   // U2; no country match keeps the default logo
        [InlineData(true)]
        [InlineData(false)]
        public void MenuLabelsComeFromTheTableAndTheConsoleLogoFollowsTheCountry(bool japan)
        {
            var menu = Menu.Open(() => PlayerPrefs.SetString("key_country", japan ? "JP" : ""));   // the last country the device told
            // The start button's label is read from the Text under btnStart/label and must equal
            // the table's text for its key.
            Assert.Equal(L("_MAIN_MENU_START"), menu.transform.Find("btnStart/label").GetComponent<UnityEngine.UI.Text>().text);
            var logo = Object.FindObjectOfType<ConsoleLogoLocalizer>();
            // JP selects the first region entry's logo.
            Assert.Same(japan ? logo.region[0].logo : logo.defaultLogo, logo.GetComponent<UnityEngine.UI.Image>().sprite);
        }

        [Fact]   // U3
        public void SeventhTapOnTheVersionLabelTurnsTheDebugLogOnAndTheNextTapOff()
        {
            Menu.Open();
            var version = Player.GameHost.FindActive("Version");
            // Reads ENABLE_LOG after each of eight taps, so the array holds the flag's state per
            // tap, with index 6 being the seventh tap.
            var on = Enumerable.Range(1, 8).Select(i => { UnityEngine.EventSystems.UIHost.Tap(version); return MyLogger.ENABLE_LOG; }).ToArray();
            Assert.Equal(new[] { false, false, false, false, false, false, true, false }, on);
        }
    }
}
