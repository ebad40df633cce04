using System;
using System.IO;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>What the account shows: the server's role on the sign-in row and the No-Ads button, and where a save goes.</summary>
    public class AccountTests
    {
        /// <summary>Boots (on that data folder, a fresh one when null), then signs that player (a new one when null),
        /// of that role on the backend, in with AccountManager.LoginGooglePlay and a server auth code from Play Games;
        /// returns the player's id.</summary>
        internal static string SignIn(int role = 0, string player = null, string dir = null)
        {
            World.Boot(dir: dir);
            player = player ?? "p" + Guid.NewGuid().ToString("N").Substring(0, 10);
            World.Server().Store.Player(player).Role = role;
            var before = Environment.GetEnvironmentVariable("GAME_PLAYER");
            Environment.SetEnvironmentVariable("GAME_PLAYER", player);
            string code = null;
            PlayGamesPlatform.Instance.Authenticate(ok => PlayGamesPlatform.Instance.GetServerAuthCode((s, c) => code = c), true);
            World.RunUntil(() => code != null, 2, "auth code");
            Environment.SetEnvironmentVariable("GAME_PLAYER", before);
            AccountManager.Instance.LoginGooglePlay(code);
            World.RunUntil(() => AccountManager.Instance.IsReadyToPromptForCloudSaveTransfer, 5, "sign-in");
            return player;
        }

        /// <summary>Opens the play scene as the menu does and waits for the emulator to run.</summary>
        internal static void ToGame()
        {
            var scenes = UnityEngine.Object.FindObjectOfType<SceneController>();
            scenes.ChangeScene("Game");
            World.RunUntil(() => scenes.CurrentGameScene is PlayGameScene play && play.IsLoaded
                && play.phoenixManager.State == PhoenixManager.ConsoleState.Playing, 5, "game");
        }

        [Fact]
        public void SignInRowShowsTheServerRoleOnTheNoAdsButtonUntilSignOut()
        {
            var menu = Menu.Open();
            menu.OnBtnSettingsClicked();
            var row = UnityEngine.Object.FindObjectOfType<GoogleSignIn>();
            (string, bool, int) Shown() { Engine.Frame(); return (row.text.text, menu.btnNoAds.interactable, PlayerPrefs.GetInt("key_local_paid_user")); }
            // role 1, this game's no-ads: the all-games subscription is still on offer
            foreach (var (role, onOffer) in new[] { (0, true), (1, true), (2, false) })
            {
                Menu.SignIn(role, () => row.OnButtonClick(true));
                Assert.Equal((Menu.L("_SIGN_IN_LOG_OUT"), onOffer, role > 0 ? 1 : 0), Shown());
                row.OnButtonClick(true);
                Assert.Equal((Menu.L("_SIGN_IN_GOOGLE"), true, 0), Shown());
            }
        }

        [Fact]
        public void SaveGoesToItsCloudCellOnlineAndWaitsInTheReconnectSlotOffline()
        {
            var player = SignIn();
            var acc = AccountManager.Instance;
            World.RunUntil(() => !acc.IsSaveSyncing, 5, "sync");
            ToGame();
            UnityEngine.Object.FindObjectOfType<PlayGameScene>().SaveAndCloseWhenCompleted();
            Assert.True(Menu.Top<DialogSaveLoad>().mCloudModeOn.enabled);   // cloud save is on by default
            bool? ok = null;
            void Run(Action<Action<bool>> job) { ok = null; job(r => ok = r); World.RunUntil(() => ok != null, 5, "save"); Assert.True(ok); }
            GameServer.Cell[] Cells() { lock (World.Server().Store.Lock) return World.Server().Store.S.Cells.Where(c => c.PlayerId == player).ToArray(); }

            Run(cb => acc.SaveGame(0, cb));
            Assert.Equal(File.ReadAllBytes(GameSave.Instance.GetSlotPath(0)), Cells().Single().File);

            Application.NetworkOn = false;
            Run(cb => acc.SaveGame(1, cb));
            Assert.True(GameSave.Instance.IsExist(-1) && !GameSave.Instance.IsExist(1));
            Assert.Single(Cells());

            Application.NetworkOn = true;
            Run(cb => acc.UploadLocalSave(1, cb));
            Assert.True(GameSave.Instance.IsExist(1) && !GameSave.Instance.IsExist(-1));
            Assert.Equal(2, Cells().Length);
        }
    }
}
