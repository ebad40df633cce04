using System;
using System.Linq;
using InControl;
using MyClasses;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Cloud saves across devices: AccountManager's sync brings the player's cloud cells into the save slots.</summary>
    public class CloudTests
    {
        /// <summary>Boots a device on that data folder (a fresh one when null), signs the player in with a Play Games
        /// server auth code and waits for the sync that follows; returns the folder.</summary>
        static string Device(string player, string dir = null)
        {
            AccountTests.SignIn(player: player, dir: dir);
            World.RunUntil(() => !AccountManager.Instance.IsSaveSyncing, 5, "sync");
            return Environment.GetEnvironmentVariable("GAME_DATA");
        }

        /// <summary>The cursor's centre x on row 120 of the core's frame, -1 if none is drawn.</summary>
        static int CursorX(PhoenixManager pm)
        {
            var f = pm.GetRawImgData();
            return Enumerable.Range(0, 320).Where(x => f[(120 * 320 + x) * 4] == 255).Select(x => x + 2).DefaultIfEmpty(-1).First();
        }

        /// <summary>Opens the play scene; with a cursor given, slot 2 is loaded first, as the load dialog starts it,
        /// and the game must show the cursor there.</summary>
        static PhoenixManager Play(int loadedCursor = -1)
        {
            if (loadedCursor >= 0) GameSave.Instance.CurFilePath = GameSave.Instance.GetSlotPath(1);
            AccountTests.ToGame();
            var pm = UnityEngine.Object.FindObjectOfType<PhoenixManager>();
            if (loadedCursor >= 0) World.RunUntil(() => CursorX(pm) == loadedCursor, 3, "the loaded cursor at " + loadedCursor);
            return pm;
        }

        /// <summary>Moves the cursor right, pauses and saves slot 2 as the save dialog does; returns the cursor x saved.</summary>
        static int MoveAndSaveSlot2(PhoenixManager pm)
        {
            int from = CursorX(pm);
            InputManager.Hold(InputControlType.DPadRight, 5);
            World.RunUntil(() => CursorX(pm) > from + 5, 5, "the cursor moving");
            InputManager.Hold(InputControlType.DPadRight, 0);
            pm.PauseGame();   // the save dialog opens from the pause menu: the core stands still while it saves
            Engine.Run(0.1f);
            bool? saved = null;
            AccountManager.Instance.SaveGame(1, ok => saved = ok);
            World.RunUntil(() => saved != null, 5, "save and upload");
            PlayerPrefs.Save();   // as the app does when it quits
            return CursorX(pm);
        }

        [Fact]
        public void Slot2SavedOnOneDeviceLoadsOnAnotherWhoseSaveOverItComesBack()
        {
            var player = "p" + Guid.NewGuid().ToString("N").Substring(0, 10);
            var deviceA = Device(player);
            int cursorA = MoveAndSaveSlot2(Play());
            long timeA = GameSave.Instance.GetSlotModifyTime(1);

            Device(player);   // device B: fresh data, same player
            Assert.Equal(timeA, GameSave.Instance.GetSlotModifyTime(1));   // the date the slot shows
            var pm = Play(cursorA);
            // Cloud dates count whole seconds: B's save must be later than A's to be the newer one.
            World.RunUntil(() => MyTime.ConvertDateLocalTimeToUnixTime(DateTime.UtcNow) > timeA, 2, "the next second");
            int cursorB = MoveAndSaveSlot2(pm);

            Device(player, deviceA);   // A's next sync
            Assert.True(GameSave.Instance.GetSlotModifyTime(1) > timeA);
            Play(cursorB);
        }
    }
}
