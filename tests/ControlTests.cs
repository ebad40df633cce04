/*
 * Drives the game as a player would: a pad's D-pad and long Start press, the controls editor
 * reached from the menu, the graphics dialog and the Facebook row. The helpers poll with
 * World.RunUntil, so each step waits for frames to run instead of expecting a dialog or scene to
 * exist at once. LoadGame opens the Game scene directly and waits for the emulator to reach
 * Playing. Several checks read back what was stored, either after a reboot on the same data folder
 * or in the next scene.
 */
using System;
using InControl;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>Pad input, the controls editor from the menu, the graphics dialog and the Facebook row, as the player reaches them.</summary>
    public class ControlTests
    {
        /// <summary>
        /// Polls until a T exists in the scene (failing after the limit with the type's name), then
        /// looks it up once more to return it.
        /// </summary>
        static T Open<T>() where T : Component
        {
            World.RunUntil(() => Object.FindObjectOfType<T>() != null, 5, typeof(T).Name);
            return Object.FindObjectOfType<T>();
        }

        /// <summary>The main menu (Menu.Open) with its settings dialog open.</summary>
        static DialogSettings MenuSettings()
        {
            Menu.Open().OnBtnSettingsClicked();
            return Open<DialogSettings>();
        }

        /// <summary>
        /// Skips the menu and loads the Game scene at once; the emulator must reach Playing before
        /// the caller reads frames or sends input.
        /// </summary>
        static PlayGameScene LoadGame()
        {
            Engine.LoadNow(Engine.SceneIndex("Game"));
            var play = Object.FindObjectOfType<PlayGameScene>();
            World.RunUntil(() => play.phoenixManager.State == PhoenixManager.ConsoleState.Playing, 5, "the game");
            return play;
        }

        [Fact]
        public void PadDPadMovesTheCursorAndOnlyALongStartOpensThePause()
        {
            // Must be set before World.Boot so the boot sees a pad; the finally clears it so later
            // tests boot without one.
            Environment.SetEnvironmentVariable("GAME_PAD", "Generic Gamepad");
            try
            {
                World.Boot();
                var pm = LoadGame().phoenixManager;
                // Scans row 120 of the 320-pixel-wide RGBA frame for the first pixel whose first
                // byte is 255, then adds 2 for the cursor's centre: a first hit at x = 158 gives
                // 160, the start position awaited below.
                int CursorX() { var f = pm.GetRawImgData(); for (int x = 0; x < 320; x++) if (f[(120 * 320 + x) * 4] == 255) return x + 2; return -1; }
                World.RunUntil(() => CursorX() == 160, 3, "the first frame");
                InputManager.Hold(InputControlType.DPadRight, 0.5f);
                World.RunUntil(() => CursorX() > 170, 3, "the cursor moving right");
                Assert.Equal("Generic Gamepad", ControllerConfig.Instance.CurrentController.Name);

                // A 0.3-second hold, with 0.6 seconds run so it is released, must not pause; only
                // the 1-second hold after it opens DialogPause.
                InputManager.Hold(InputControlType.Action4, 0.3f);
                Engine.Run(0.6f);
                Assert.Null(Object.FindObjectOfType<DialogPause>());
                InputManager.Hold(InputControlType.Action4, 1f);
                Open<DialogPause>();

                // A remapped X, saved, comes back after a restart; so does it after a second pad is saved beside it.
                var data = Environment.GetEnvironmentVariable("GAME_DATA");
                ControllerConfig.Instance.CurrentController.X = InputControlType.RightBumper;
                AccountManager.Instance.SaveControllerConfig();
                // Rebooting on the same data folder makes the mapping come from what
                // SaveControllerConfig wrote, not from memory.
                World.Boot(dir: data);
                Assert.Equal(InputControlType.RightBumper, ControllerConfig.Instance.GetController("Generic Gamepad").X);
                ControllerConfig.Instance.SetController("Second Gamepad");
                AccountManager.Instance.SaveControllerConfig();
                World.Boot(dir: data);
                Assert.Equal(InputControlType.RightBumper, ControllerConfig.Instance.GetController("Generic Gamepad")?.X);
            }
            finally { Environment.SetEnvironmentVariable("GAME_PAD", null); }
        }

        [Fact]
        public void EditorFromTheMenuSavesADraggedPadThatTheGameApplies()
        {
            MenuSettings().OnClickControl();
            var controls = Open<DialogControls>();
            controls.OnButtonCustomizeClicked();
            var first = Open<DialogAdvancedControlSettings>();   // Reset, No, X: the next editor's Reset asks again
            first.OnResetButtonPressed();
            Menu.Top<Dialog2Buttons>().OnButtonNoClicked();
            first.OnCloseButtonPressed();
            Engine.Run(0.6f);
            controls.OnButtonCustomizeClicked();
            Open<DialogAdvancedControlSettings>().OnResetButtonPressed();
            Menu.Top<Dialog2Buttons>().OnButtonNoClicked();
            var editor = Open<AdvancedControlEditor>();
            // Screen x of the D-pad before the drag, the base of the expected offset.
            float from = Camera.main.WorldToScreenPoint(editor.dPad.transform.position).x;
            Player.Commands.Run("drag AdvancedControlSettings(Clone)/dPad 100 50");
            var dialog = Object.FindObjectOfType<DialogAdvancedControlSettings>();
            Assert.True(dialog.confirmButton.interactable);
            dialog.OnConfirmButtonPressed();
            float saved = PlayerPrefs.GetFloat("dpad_offset_x");
            // The offset is stored as a fraction of screen width: from 200 on a 1000-wide screen,
            // dragged 100, saves 300 / 1000 = 0.3, checked to 3 decimals.
            Assert.Equal((from + 100) / Screen.width, saved, 3);

            // The game scene turns the fraction back into pixels, so its D-pad offset must equal
            // the saved fraction times the width, to 1 decimal.
            Assert.Equal(saved * Screen.width, LoadGame().controlLayoutManager.dPad.Offset.x, 1);
        }

        [Fact]
        public void GraphicsDialogShowsAndStepsTheFpsCap()
        {
            MenuSettings().OnButtonGraphicsSettingsPressed();
            var graphics = Open<DialogGraphicsSettings>();
            // The dialog starts at a cap of 3; one press steps it to 1 and writes 1 to key_fps_cap
            // at once.
            Assert.Equal("FPS CAP: 3", graphics.mTxtGraphic.text);
            graphics.OnButtonFPSCapPressed();
            Assert.Equal("FPS CAP: 1", graphics.mTxtGraphic.text);
            Assert.Equal(1, PlayerPrefs.GetInt("key_fps_cap"));
        }

        [Fact]
        public void FacebookRowLogsInAndOutAndItsLabelFollows()
        {
            MenuSettings();
            var row = Object.FindObjectOfType<FacebookSignIn>();
            Assert.Equal("Sign in with Facebook", row.text.text);
            row.OnButtonClick();
            // The login finishes on later frames, so the label and the signed-in marker are polled
            // together rather than read right after the click.
            World.RunUntil(() => row.text.text == "Log Out" && row.signedObj.activeSelf, 2, "logged in");
            row.OnButtonClick();
            World.RunUntil(() => row.text.text == "Sign in with Facebook" && !row.signedObj.activeSelf, 2, "logged out");
        }
    }
}
