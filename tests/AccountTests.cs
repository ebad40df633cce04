using System;
using System.IO;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>AccountManager's own rules: the paid flags from the server's role, and where a save goes.</summary>
    public class AccountTests
    {
        /// <summary>Boots, then signs a new player of that role on the backend in with AccountManager.LoginGooglePlay
        /// and a server auth code from Play Games; returns the player's id.</summary>
        internal static string SignIn(int role = 0)
        {
            World.Boot();
            var player = "p" + Guid.NewGuid().ToString("N").Substring(0, 10);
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

        [Theory]
        [InlineData(0, false, false)]
        [InlineData(1, true, false)]
        [InlineData(2, false, true)]
        public void RoleFromServerSetsPaidFlagsUntilSignOut(int role, bool premium, bool subscriber)
        {
            SignIn(role);
            var acc = AccountManager.Instance;
            Assert.True(acc.IsAuthenticated);
            Assert.Equal((premium, subscriber, role > 0, role > 0), (acc.IsPremiumUser, acc.IsSubscribeUser, acc.IsPaidUser, acc.IsNoAdsVersion));
            acc.SignOutGenesis();
            Assert.False(acc.IsAuthenticated || acc.IsPaidUser);
        }

        [Fact]
        public void SaveGoesToItsCloudCellOnlineAndWaitsInTheReconnectSlotOffline()
        {
            var player = SignIn();
            var acc = AccountManager.Instance;
            acc.IsCloudSave = true;
            World.RunUntil(() => !acc.IsSaveSyncing, 5, "sync");
            ToGame();
            bool? ok = null;
            void Run(Action<Action<bool>> job) { ok = null; job(r => ok = r); World.RunUntil(() => ok != null, 5, "save"); Assert.True(ok); }
            GameServer.Cell[] Cells() { lock (World.Server().Store.Lock) return World.Server().Store.S.Cells.Where(c => c.PlayerId == player).ToArray(); }

            Run(cb => acc.SaveGame(0, cb));
            Assert.Equal(File.ReadAllBytes(acc.GameSaveManager.GetSlotPath(0)), Cells().Single().File);
            Assert.Single(acc.ListCloudSaveInfo);

            Application.NetworkOn = false;
            Run(cb => acc.SaveGame(1, cb));
            Assert.True(acc.HasLocalSaveForReconnect && !acc.GameSaveManager.IsExist(1));
            Assert.Single(Cells());

            Application.NetworkOn = true;
            Run(cb => acc.UploadLocalSave(1, cb));
            Assert.True(acc.GameSaveManager.IsExist(1) && !acc.GameSaveManager.IsExist(-1));
            Assert.Equal(2, Cells().Length);
        }
    }
}
