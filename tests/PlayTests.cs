/*
 * Drives the loaded Game scene through its PhoenixManager and judges the results by finding a 5x5
 * white cursor square on pixel row 120 of a 320-wide frame. The cursor is read from either the
 * displayed texture (ScreenX) or the core's raw RGBA buffer (FrameX). StartGame must run first
 * because it sets the play and pm fields that both readers use. MoveRight builds on it to change
 * the frame. The tests cover input, saving and loading a slot, a missing pending save, the order
 * of rewind frames, and the high-score read.
 */
using System;
using System.Collections.Generic;
using InControl;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The play scene as the start builds it: PhoenixManager driving the core, input, saves, rewind, score.</summary>
    public class PlayTests
    {
        /// <summary>
        /// Set by StartGame, or directly by the high-score test; every pixel reader depends on pm.
        /// </summary>
        PlayGameScene play;
        PhoenixManager pm;

        /// <summary>The cursor's centre x on row 120 (its 5x5 white square), -1 if none is drawn.</summary>
        static int CursorX(Func<int, bool> white)
        {
            // Returns the leftmost white x plus 2, the centre of the 5-wide square. A square over
            // 158..162 gives 160, the start position.
            for (int x = 0; x < 320; x++) if (white(x)) return x + 2;
            return -1;
        }
        /// <summary>
        /// Returns -1 until the displayed texture is a Texture2D, which is what StartGame polls
        /// for.
        /// </summary>
        int ScreenX => pm.mainTexture.texture is Texture2D t ? CursorX(x => t.GetPixel(x, 120).r == 1f) : -1;
        /// <summary>
        /// Each pixel takes 4 bytes, so this index is the red byte of pixel x on row 120. For x 160
        /// that is (38400 + 160) * 4 = 154240.
        /// </summary>
        int FrameX { get { var f = pm.GetRawImgData(); return CursorX(x => f[(120 * 320 + x) * 4] == 255); } }

        /// <summary>A fresh device, then the "Game" scene loaded; runs until its first frame is on screen.</summary>
        void StartGame(Action beforeLoad = null)
        {
            World.Boot();
            // Runs after boot but before the scene loads, so state such as a pending save path is
            // already in place when the scene starts.
            beforeLoad?.Invoke();
            Engine.LoadNow(Engine.SceneIndex("Game"));
            play = UnityEngine.Object.FindObjectOfType<PlayGameScene>();
            pm = play.phoenixManager;
            World.RunUntil(() => ScreenX >= 0, 5, "the first frame on screen");
        }

        /// <summary>Holds right until the cursor has moved, then lets go (a zero hold) and runs until the release reached the core.</summary>
        void MoveRight()
        {
            // Measures the core buffer rather than the screen, so the check does not wait on the
            // display catching up.
            int from = FrameX;
            InputManager.Hold(InputControlType.DPadRight, 5);
            World.RunUntil(() => FrameX > from + 5, 5, "the cursor moving");
            InputManager.Hold(InputControlType.DPadRight, 0);
            // Gives the zero hold time to reach the core; otherwise the cursor could keep moving
            // after the caller captures a frame.
            Engine.Run(0.1f);
        }

        [Fact]
        public void HoldingRightMovesTheCursorOnScreen()
        {
            StartGame();
            Assert.Equal(160, ScreenX);
            InputManager.Hold(InputControlType.DPadRight, 1);
            World.RunUntil(() => ScreenX > 170, 3, "the cursor on screen moving right");
            Assert.Contains("E-FPS", pm.txtFPS.text);
        }

        [Fact]
        public void SavedSlotLoadsBackTheFrameAfterMoving()
        {
            StartGame();
            MoveRight();
            bool? saved = null;
            // The result is asserted without running the engine, so this test needs the callback
            // to fire before Save returns.
            GameSave.Instance.Save(0, ok => saved = ok);
            var frame = pm.GetRawImgData();
            Assert.True(saved);
            MoveRight();
            // A second move makes the buffer differ from the saved frame, so that a successful
            // load can be told apart from no change.
            Assert.NotEqual(frame, pm.GetRawImgData());

            pm.LoadGame(GameSave.Instance.GetSlotPath(0));
            // The buffer must match straight after LoadGame; only the screen is given time to
            // catch up.
            Assert.Equal(frame, pm.GetRawImgData());
            World.RunUntil(() => ScreenX == CursorX(x => frame[(120 * 320 + x) * 4] == 255), 1, "the loaded frame on screen");
        }

        [Fact]
        public void MissingPendingSaveStartsTheGameFreshAndIsForgotten()
        {
            // Deletes slot 1 but leaves it set as the current file, so the scene starts with a
            // pending save whose file is missing.
            StartGame(() => { GameSave.Instance.Delete(1); GameSave.Instance.CurFilePath = GameSave.Instance.GetSlotPath(1); });
            Assert.Equal(PhoenixManager.ConsoleState.Playing, pm.State);
            Assert.Equal(160, ScreenX);
            Assert.Null(GameSave.Instance.CurFilePath);
        }

        [Fact]
        public void RewindShowsEarlierFramesNewestFirstThenResumesAtTheOldest()
        {
            StartGame();
            MoveRight();
            int end = FrameX;
            pm.PauseGame();
            pm.PlayReWindVideo();
            var shown = new List<int>();
            // The cap of 600 frames ends the loop if the pause never ends.
            while (pm.IsPauseGame() && shown.Count < 600) { Engine.Frame(); shown.Add(ScreenX); }

            Assert.Equal(end, shown[0]);
            // x must never increase from one frame to the next, because each frame shown is older
            // than the one before.
            for (int i = 1; i < shown.Count; i++) Assert.True(shown[i] <= shown[i - 1], "frames go back in time");
            Assert.Contains(shown, x => x > 160 && x < end);
            Assert.Equal(160, shown[shown.Count - 1]);
            Assert.Equal(PhoenixManager.ConsoleState.Playing, pm.State);
            // The core itself is back at the start position, not just the display.
            Assert.Equal(160, FrameX);
        }

        [Fact]
        public void HighScoreReadsTheConfiguredRamOnlyOnceTheGameRuns()
        {
            World.Boot();
            Engine.LoadNow(Engine.SceneIndex("Game"));
            play = UnityEngine.Object.FindObjectOfType<PlayGameScene>();
            pm = play.phoenixManager;
            // The scene is loaded without StartGame's wait, so this value is read before any frame
            // has run.
            Assert.Equal(0, play.GetGenesisHighScore());
            Engine.Frame();
            Assert.Equal(12345, play.GetGenesisHighScore());
        }
    }
}
