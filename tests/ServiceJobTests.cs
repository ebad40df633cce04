using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>The start-up's service jobs: ads, analytics, connectivity and the Java bridges (ids of ../shared/inventory/JOBS.md).</summary>
    public class ServiceJobTests
    {
        static string L(string key) => Menu.L(key);

        [Fact]   // A1
        public void SplashStartsTheAdServicesAndPreloadsAnInterstitial()
        {
            using var log = new Printed();
            World.Boot();
            var ads = Object.FindObjectOfType<AdsManager>();
            World.RunUntil(() => ads.IsInterstitialLoaded, 3, "the preloaded interstitial");
            Assert.Equal(1, log.Count("ad mopub init interstitial units " + string.Join(",", GameConfigs.Interstitial_ID)));
            Assert.Equal(1, log.Count("ad tapdaq init"));
            Assert.Equal(1, log.Count("ad fyber start " + GameConfigs.Fyber_App_ID));
        }

        [Fact]   // N3; the first open is only counted
        public void SecondOpenIsCountedAndReportedAsAReopen()
        {
            using var log = new Printed();
            World.Boot();
            Engine.Broadcast("OnApplicationPause", true);   // events go out when the app leaves
            Assert.Equal((1, 0), (PlayerPrefs.GetInt("AppOpen"), log.Count("LogEvent app_reopen")));
            PlayerPrefs.SetString("LastVersion", "0.9");   // as version 0.9 left it: this open is an update
            PlayerPrefs.Save(); PlayerPrefs.Reload();
            Player.GameHost.Boot();   // the same device opens the game again
            Engine.Broadcast("OnApplicationPause", true);
            Assert.Equal((2, 1), (PlayerPrefs.GetInt("AppOpen"), log.Count("LogEvent app_reopen")));
            Assert.Equal(1, log.Count("LogEvent game_update {app_version=" + Application.version + "}"));
            Assert.StartsWith("ses1_", PlayerPrefs.GetString("SessionID"));
            var analytics = Object.FindObjectOfType<AnalyticsManager>();
            analytics.SessionEnd(MyClasses.MyTime.CurrentUnixTime);   // the session ends, as its timeout ends it
            analytics.LeaderboardOpen();                              // an event before the next one starts
            World.RunUntil(() => PlayerPrefs.GetString("SessionStart") != "0", 3, "the next session");
        }

        [Fact]   // N4; the emulation boot is reported once
        public void FirstMenuActionReportsTheEmulationBootOnce()
        {
            var menu = Menu.Open();
            using var log = new Printed();
            menu.OnBtnSettingsClicked();
            menu.OnBtnEmailClicked();
            Engine.Broadcast("OnApplicationPause", true);
            Assert.Equal((1, 1), (log.Count("appsflyer emu_boot"), log.Count("LogEvent emu_boot")));
        }

        [Theory]   // U1 (its retry: DialogTests' invite offline); without a network the check fails at once; the retry handler answers the same
        [InlineData(true)]
        [InlineData(false)]
        public void ConnectionCheckAnswersOnlineOrAtOnceOffline(bool online)
        {
            World.Boot();
            Application.NetworkOn = online;
            bool? connected = null, retried = null;
            NetworkManager.Instance.CheckConnection(c => connected = c, 2.5f);
            if (online) World.RunUntil(() => connected != null, 1, "the answer");
            Assert.Equal(online, connected);
            NetworkManager.Instance.onRetryCallback = c => retried = c;
            NetworkManager.Instance.OnConnectionRetry("");
            if (online) World.RunUntil(() => retried != null, 1, "the retry's answer");
            Assert.Equal(online, retried);
        }

        [Fact]   // U4
        public void LocationAnswerNeverAskAgainFromTheDeviceShowsTheSettingsHintThenTheMenu()
        {
            using var log = new Printed();
            World.Boot();
            Menu.WaitTop<DialogConfirmation>("the location declaration").OnButtonClicked();
            Assert.Equal(1, log.Count("LocationGranter.grantPermission("));
            GameObject.Find("GameCore(Clone)").SendMessage("permissionRequestCallbackInternal", "PERMISSION_DENIED_NEVER_ASK_AGAIN");
            var hint = Menu.Top<DialogConfirmation>();
            Assert.Equal(string.Format(L("_LOCATION_ENABLE_PERMISSIONS"), Application.productName), hint.txtContent.text);
            hint.OnButtonClicked();
            World.RunUntil(() => Menu.Scene is MainMenuScene { IsLoaded: true }, 3, "main menu");
            Assert.Equal(0, PlayerPrefs.GetInt(GameConfigs.KEY_SHOULD_ASK_FOR_LOCATION_PERMISSION));
            Assert.True(log.Count("DeviceRegionCollector.getDeviceCountry()") > 0);
        }
    }
}
