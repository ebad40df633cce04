using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The game's ads as the player meets them in the menu and the game scene.</summary>
    public class AdTests
    {
        [Fact]
        public void MenuShowsItsNativeBannerAndLeavesItOffInTheGame()
        {
            Menu.Open();
            World.RunUntil(() => NativeAdPlugin.Showing.Contains(AdsManager.NATIVE_ADS_MAIN_MENU_INDEX), 6, "the menu's native banner");

            // The menu's 10-second refresh while offline: its load fails and its handler waits on.
            Application.NetworkOn = false;
            Object.FindObjectOfType<MainMenuScene>().RefreshBanner();
            Engine.Run(0.2f);
            Application.NetworkOn = true;
            Engine.LoadNow(Engine.SceneIndex("Game"));
            Object.FindObjectOfType<AdsManager>().LoadNativeAd(AdsManager.NATIVE_ADS_PAUSE_MENU_INDEX);
            Engine.Run(0.2f);
            Assert.Empty(NativeAdPlugin.Showing);
        }
    }
}
