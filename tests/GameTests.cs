/*
 * Starts the play scene on a fresh device and checks the jobs around the running game: pausing and
 * resuming, the back key, leaving the app, sharing, the touch-control layout, opacity editing and
 * saving behind a rewarded video. The static Game helper boots the device, either signed in with a
 * given role or signed out. It then applies extra prefs, enters the game and waits until taps are
 * taken. Pause opens the pause menu from the play scene's settings button. Running treats the game
 * as live only when the console state is Playing and the pause button image is enabled.
 */
using System;
using System.IO;
using System.Linq;
using InControl;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    static class Game
    {
        /// <summary>A fresh device (prefs may set more) whose game the player opens: the play scene loaded and running.</summary>
        internal static PlayGameScene Start(Action prefs = null, int role = -1)
        {
            // A role of 0 or more signs in a new player of that role; the default -1 only boots
            // the device, leaving the player signed out.
            if (role >= 0) AccountTests.SignIn(role); else World.Boot();
            // Prefs run after boot or sign-in and before the game is entered, so they override
            // what those steps stored.
            prefs?.Invoke();
            AccountTests.ToGame();
            // The scene counts as started only once its input module is back on, so callers can
            // tap at once.
            World.RunUntil(() => Menu.Taps, 2, "input on");
            return (PlayGameScene)Menu.Scene;
        }

        internal static DialogPause Pause(PlayGameScene play)
        {
            play.OnSettingButtonClick();
            return Menu.Top<DialogPause>();
        }
    }

    /// <summary>The play scene's jobs around the running game (ids of ../shared/inventory/JOBS.md).</summary>
    public class GameTests
    {
        static string L(string key) => Menu.L(key);
        static bool Running(PlayGameScene play) => play.phoenixManager.State == PhoenixManager.ConsoleState.Playing && play.btnPauseImage.enabled;

        [Fact]   // G2; touch comes back 0.1 s after the game resumes
        public void GameTurnsTouchOnAndTheBackKeyPausesAndResumes()
        {
            var play = Game.Start();
            Assert.True(TouchManager.ControlsEnabled && GameInputController.Instance.enabled);
            Input.Press(KeyCode.Escape);
            Engine.Frame();
            Assert.NotNull(Menu.Top<DialogPause>());
            // Pausing stops the console and turns touch off in the same frame.
            Assert.False(Running(play) || TouchManager.ControlsEnabled);
            Input.Press(KeyCode.Escape);
            Engine.Frame();
            Assert.True(Running(play));
            // Resume restarts the game at once, but touch returns only after a delay; 0.15 s is
            // enough to clear it.
            Assert.False(TouchManager.ControlsEnabled);
            Engine.Run(0.15f);
            Assert.True(TouchManager.ControlsEnabled);
        }

        [Fact]   // G3; a second pause while paused is ignored
        public void PauseButtonPausesTheGameUnderThePauseMenuOnce()
        {
            var play = Game.Start();
            using var log = new Printed();
            var pause = Game.Pause(play);
            // A second pause request arrives while the game is already paused; one frame later the
            // stack still holds only the first pause menu.
            play.OnSettingButtonClick();
            Engine.Frame();
            Assert.Equal(new BaseGameDialog[] { pause }, Menu.Dialogs);
            Assert.True(play.phoenixManager.IsPauseGame() && !play.btnPauseImage.gameObject.activeSelf);
            // The log was opened before the first pause, so a single pause_start line shows that
            // the second request reported nothing.
            Assert.Equal(1, log.Count("appsflyer pause_start"));
        }

        [Fact]   // G4; offline the game resumes without the ad
        public void ResumeAfterLeavingTheAppShowsTheInterstitialThenTheGame()
        {
            var play = Game.Start();
            // Waits for the preload so the first resume has an ad ready.
            World.RunUntil(() => Object.FindObjectOfType<AdsManager>().IsInterstitialLoaded, 3, "preloaded interstitial");
            using var log = new Printed();
            // Broadcasting OnApplicationPause with true acts as the app going to the background,
            // which opens the pause menu.
            Engine.Broadcast("OnApplicationPause", true);
            Menu.Top<DialogPause>().OnResumeClicked();
            World.RunUntil(() => Running(play), 3, "the game running");
            Assert.Equal(1, log.Count("ad mopub interstitial dismissed"));
            Engine.Broadcast("OnApplicationPause", true);
            Application.NetworkOn = false;
            Menu.Top<DialogPause>().OnResumeClicked();
            Assert.True(Running(play));
            // The show line was printed once, for the first resume; a count still at 1 means the
            // offline resume showed no ad.
            Assert.Equal(1, log.Count("ad mopub show interstitial"));
        }

        [Fact]   // G5; not while the rewind's video has the app paused
        public void LeavingTheAppMidGameOpensThePauseMenu()
        {
            var play = Game.Start();
            play.isInterruptedByRewindRewardVideo = true;   // as the rewind's reward video sets it
            Engine.Broadcast("OnApplicationPause", true);
            Assert.True(Menu.Top<DialogPause>() == null && Running(play));
            play.isInterruptedByRewindRewardVideo = false;
            Engine.Broadcast("OnApplicationPause", true);
            // With the flag cleared, the same broadcast brings up the pause menu and stops the
            // game.
            Assert.False(Menu.Top<DialogPause>() == null || Running(play));
        }

        [Fact]   // G8; offline the Facebook retry dialog
        public void ShareOfflineOffersARetryThatWritesTheScreenshotAndOpensTheShareDialog()
        {
            var pause = Game.Pause(Game.Start());
            Application.NetworkOn = false;
            using var log = new Printed();
            pause.OnShareClicked(true);
            var png = Path.Combine(Application.persistentDataPath, "Screenshot.png");
            var retry = Menu.Top<Dialog2Buttons>();
            Assert.Equal(L("_DIALOG_CONTENT_NO_INTERNET_SIGN_IN_REQUIRED_FB"), retry.txtContent.text);
            // Offline, nothing is written yet: the screenshot waits for the retry.
            Assert.False(File.Exists(png));
            Application.NetworkOn = true;
            retry.OnButtonYesClicked();
            Assert.Equal(1, log.Count("ShareDialog.show("));
            var head = File.ReadAllBytes(png).Take(24).ToArray();
            // PNG stores the width in bytes 16 to 19 and the height in bytes 20 to 23, as
            // big-endian 32-bit integers after the signature and chunk header. The file must
            // therefore be 320 by 240 pixels.
            Assert.Equal((320, 240), (head[16] << 24 | head[17] << 16 | head[18] << 8 | head[19], head[20] << 24 | head[21] << 16 | head[22] << 8 | head[23]));
        }

        [Fact]   // C2; no saved layout gives the screen's defaults
        public void GameAppliesTheSavedControlLayoutAtStartAndOnResume()
        {
            var play = Game.Start();
            var controls = play.controlLayoutManager;
            // Checks the d-pad anchor, its offset converted from screen fractions to pixels, and
            // button A's idle alpha.
            void Shows(TouchControlAnchor anchor, Vector2 offset, float alpha)
            {
                Assert.Equal(anchor, controls.dPad.Anchor);
                Assert.Equal(new Vector2(offset.x * Screen.width, offset.y * Screen.height), controls.dPad.Offset);
                Assert.Equal(alpha, controls.btnA.button.IdleColor.a);
            }
            Shows(TouchControlAnchor.BottomLeft, controls.DPAD_DEF, 1f);
            // The 3-button layout puts X, Y and Z past the screen's edge: over 100 on the percent scale.
            Assert.All(new[] { controls.btnX, controls.btnY, controls.btnZ }, b => Assert.True(b.OffsetUnitType == TouchUnitType.Percent && b.Offset.x > 100f));
            PlayerPrefs.SetString("dpad_side", "R");   // as the controls editor saves a layout
            PlayerPrefs.SetFloat("dpad_offset_x", 0.3f);
            PlayerPrefs.SetFloat("dpad_offset_y", 0.2f);
            PlayerPrefs.SetFloat(GameConfigs.KEY_CONTROLLER_OPACITY, 0.5f);
            // The saved layout is applied when the game resumes, not when the prefs are written.
            Game.Pause(play).OnResumeClicked();
            // With dpad_side R the anchor flips to bottom right and the x offset is negated, so
            // 0.3 becomes -0.3 of the screen width; opacity 0.5 becomes the idle alpha.
            Shows(TouchControlAnchor.BottomRight, new Vector2(-0.3f, 0.2f), 0.5f);
        }

        [Fact]   // C4; reset asks first and saves nothing until confirmed
        public void OpacitySliderSavesOnConfirmAndTheGameShowsIt()
        {
            var play = Game.Start();
            // The editor is reached the way a player reaches it: pause, options, controls,
            // customize.
            Game.Pause(play).OnOptionsClicked();
            Menu.Top<DialogSettings>().OnClickControl();
            Menu.Top<DialogControls>().OnButtonCustomizeClicked();
            var editor = Menu.Top<DialogAdvancedControlSettings>();
            editor.OpenOpacityEditorUI();
            editor.opacitySlider.value = 40;
            editor.OnOpacityValueChanged();
            editor.OnConfirmOpacityPressed();
            // The slider runs from 0 to 100 and is stored as a fraction, so 40 saves 0.4.
            Assert.Equal(0.4f, PlayerPrefs.GetFloat(GameConfigs.KEY_CONTROLLER_OPACITY));
            editor.OnResetOpacityPressed();
            Assert.Equal(L("_ADVANCED_CONTROL_CONFIRM_RESET_TITLE"), Menu.Top<Dialog2Buttons>().txtTitle.text);
            Menu.Top<Dialog2Buttons>().OnButtonYesClicked();
            // Yes on the reset prompt moves the slider to 100, while the stored 0.4 stays
            // untouched because no new confirm was pressed.
            Assert.Equal((100f, 0.4f), (editor.opacitySlider.value, PlayerPrefs.GetFloat(GameConfigs.KEY_CONTROLLER_OPACITY)));
            editor.OnCloseButtonPressed();
            Menu.Top<DialogControls>().OnButtonCloseClicked();   // closes all but the pause menu
            Menu.Top<DialogPause>().OnResumeClicked();
            World.RunUntil(() => Running(play), 2, "the game running");
            // After the resume the game shows the saved 0.4 as button A's idle alpha.
            Assert.Equal(0.4f, play.controlLayoutManager.btnA.button.IdleColor.a);
        }

        [Theory]   // A3; a video that fails to load shows the failure
        [InlineData(true)]
        [InlineData(false)]
        public void AdPlayerSavesAfterWatchingTheRewardedVideo(bool videoLoads)
        {
            // Role 0 signs in a new player, and the sign-in sync has to finish before the save
            // slots are used.
            var play = Game.Start(role: 0);
            World.RunUntil(() => !AccountManager.Instance.IsSaveSyncing, 5, "the sign-in sync");
            Game.Pause(play).OnSaveClicked();
            // IsExist(0) later checks the slot whose label ends in 1.
            var slot = Menu.Top<DialogSaveLoad>().GetComponentsInChildren<ButtonSaveSlot>().First(s => s.mTxtGame.text.EndsWith("1"));
            UnityEngine.EventSystems.UIHost.Tap(slot.mBtnButton.gameObject);
            var watch = Menu.WaitTop<Dialog2Buttons>("the watch-a-video prompt");
            Assert.Equal(L("_DIALOG_TITLE_SEE_ADS_TO_SAVE_LOAD"), watch.txtTitle.text);
            // The network state at the moment Yes is pressed decides whether the video loads.
            Application.NetworkOn = videoLoads;
            watch.OnButtonYesClicked();
            if (!videoLoads)
            {
                World.RunUntil(() => Menu.Top<DialogLoading>()?.txtTitle.text == L("_DIALOG_ADS_LOADING_FAILED"), 3, "the failure");
                Assert.False(GameSave.Instance.IsExist(0));
                return;
            }
            Assert.Equal(L("_SAVE_COMPLETE"), Menu.WaitTop<DialogConfirmation>("the save result").txtTitle.text);
            Assert.True(GameSave.Instance.IsExist(0));
            // a second video the SDK never answers: after the 10 s wait the failure shows, not the played video
            Menu.Top<DialogConfirmation>().OnButtonClicked();
            World.RunUntil(() => !AccountManager.Instance.IsSaveSyncing, 5, "the upload");
            Engine.Run(1f);   // the save button's 1 s lock
            // Clearing the plugin's private static AdAvailable callback by reflection means the
            // availability answer never arrives.
            typeof(FyberPlugin.FyberCallback).GetField("AdAvailable", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null);
            Menu.WaitTop<DialogPause>().OnSaveClicked();
            slot = Menu.WaitTop<DialogSaveLoad>().GetComponentsInChildren<ButtonSaveSlot>().First(s => s.mTxtGame.text.EndsWith("2"));
            UnityEngine.EventSystems.UIHost.Tap(slot.mBtnButton.gameObject);
            Menu.WaitTop<Dialog2Buttons>("the watch-a-video prompt").OnButtonYesClicked();
            // The limit of 12 leaves room past the 10 s wait before the failure appears.
            World.RunUntil(() => Menu.Top<DialogLoading>()?.txtTitle.text == L("_DIALOG_ADS_LOADING_FAILED"), 12, "the failure");
        }
    }
}
