using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>What the start-up asks the backend: the forced-update check and the news check.</summary>
    public class UpdateNewsTests
    {
        /// <summary>Boots and answers the splash's location declaration; the main menu follows.</summary>
        static MainMenuScene ToMainMenu()
        {
            World.Boot();
            World.RunUntil(() => Object.FindObjectOfType<DialogConfirmation>() != null, what: "the location declaration");
            Object.FindObjectOfType<DialogConfirmation>().OnButtonClicked();
            GameObject.Find("GameCore(Clone)").SendMessage("permissionRequestCallbackInternal", "PERMISSION_GRANTED");
            World.RunUntil(() => Object.FindObjectOfType<MainMenuScene>() != null, what: "the main menu");
            return Object.FindObjectOfType<MainMenuScene>();
        }

        [Fact]
        public void VersionBelowServersMinimumShowsUpdatePromptWithStoreLink()
        {
            var server = World.Server();
            server.MinVersion = 11;     // the game is "1.0", version 10
            // The finally block resets MinVersion because later tests get this same server
            // instance.
            try
            {
                ToMainMenu();
                // The update prompt is a DialogConfirmation told apart by its title; the null
                // check covers frames before any dialog exists.
                World.RunUntil(() => Object.FindObjectOfType<DialogConfirmation>()?.txtTitle.text == "Update Required", what: "the update prompt");
                Assert.Equal(server.StoreUrl, PlayerPrefs.GetString(GameConfigs.KEY_URL_NEW_VERSION));
            }
            finally { server.MinVersion = 0; }
        }

        [Fact]
        public void NewsDotShowsForUnseenArticleAndGoesWhenNewsOpened()
        {
            var menu = ToMainMenu();
            World.RunUntil(() => menu.alertNews.activeSelf, what: "the news dot");
            menu.OnBtnNewsClicked(string.Empty);
            // One frame lets the menu hide the dot before the assertion.
            Engine.Frame();
            Assert.False(menu.alertNews.activeSelf);
        }
    }
}
