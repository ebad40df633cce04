/*
 * Boots the world or opens the menu, waits for a GameCore manager to exist, then drives it and
 * polls its callbacks or state. The tests expect a purchase to fail without paying and Play Games
 * sign-in to leave a backend token mapped to the local user's id. They also expect the region list
 * to arrive from the backend, a foreground interstitial to end dismissed, and comeback
 * notifications to depend on the age policy.
 */
using System.Linq;
using Assets.SimpleAndroidNotifications;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The service stand-ins as the game's own managers on the GameCore see them.</summary>
    public class ServiceTests
    {
        static void Boot() { World.Boot(); }

        static T Core<T>() where T : Component
        {
            // Fails with the type name if no such component appears within the limit. The
            // component is then looked up a second time for the return.
            World.RunUntil(() => Object.FindObjectOfType<T>() != null, 2, typeof(T).Name);
            return Object.FindObjectOfType<T>();
        }


        [Fact]
        public void PurchaseEndsInTheFailureCallbackUnpaid()
        {
            Boot();
            var iap = Core<IAPManager>();
            // Waits for the SKU details so that the purchase starts only once the inventory has
            // loaded.
            World.RunUntil(() => iap.GetCurrentPurchasingSkuDetails(IAPManager.SKU_REMOVE_ADS_THIS_GAME) != null, 3, "inventory");
            int code = 0; bool paid = false;
            iap.purchaseProduct(IAPManager.SKU_REMOVE_ADS_THIS_GAME, p => paid = true, (c, m) => code = c);
            // Only a nonzero code ends this wait, so the failure callback must report a nonzero
            // code.
            World.RunUntil(() => code != 0, 2, "purchase answer");
            Assert.False(paid);
        }

        [Fact]
        public void PlayGamesSignInLogsIntoTheBackend()
        {
            Menu.Open();
            var services = Core<ServicesManager>();
            bool signedIn = false;
            services.PlatformSignin(ok => signedIn = ok);
            World.RunUntil(() => signedIn, 5, "sign-in");
            Assert.True(AccountManager.Instance.IsAuthenticated);
            var token = PlayerPrefs.GetString("phoenix_access_token");
            // The access token stored on the device must map on the server to the same player id
            // as the signed-in local user.
            Assert.Equal(Social.localUser.id, World.Server().Store.S.Tokens[token].PlayerId);
        }

        [Fact]
        public void RegionConfigComesFromTheBackendByItsPath()
        {
            Boot();
            var regions = Core<CaldeZa.PhoenixSDK>().GetUnderAgeAdBlockedRegions();   // GET .../PhoenixStandalone/config.txt over WWW
            // The list fills in asynchronously, so its contents are polled rather than checked
            // once.
            World.RunUntil(() => regions.Contains("US"), 3, "region list from the backend");
        }

        [Fact]
        public void ForegroundInterstitialShowsAndEndsDismissed()
        {
            Menu.Open();
            var ads = Core<AdsManager>();
            World.RunUntil(() => ads.IsInterstitialLoaded, 3, "preloaded interstitial");
            bool dismissed = false;
            // Subscribes before the show starts so the dismissal cannot be missed.
            ads.onActionInterstitialDismissedEvent += d => dismissed = true;
            ads.LoadInterstitialInForeground(true);
            World.RunUntil(() => dismissed, 5, "dismissed");
            World.RunUntil(() => !ads.dialogLoading, 2, "loading dialog closed");
        }

        [Theory]
        [InlineData(12, 0)]
        [InlineData(13, 7)]
        public void LosingFocusSchedulesComebackNotificationsOnlyWhenPushAllowed(int age, int expected)
        {
            Boot();
            Core<PushNotificationManager>();
            // Applied after boot, so the age's push policy is in effect when focus is lost. Age 12
            // expects no notifications and age 13 expects 7.
            AgeGatePolicy.SetUserPolicyByAge(age);
            Engine.Broadcast("OnApplicationFocus", false);
            Assert.Equal(expected, NotificationManager.Scheduled.Count);
        }
    }
}
