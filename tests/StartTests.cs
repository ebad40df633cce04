/*
 * Drives the game's start the way a player would: World boots a fresh device, runs frames until a
 * condition holds, and the tests then call the UI handlers directly. ToMainMenu is the shared
 * setup. It confirms the location declaration, delivers the device's permission answer, and waits
 * for the main menu. One test checks what that answer leaves in PlayerPrefs. The other goes from
 * the menu into a playing game and back, checking that the persistent core objects are not
 * duplicated.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The start as the player runs it: splash, permission, main menu, game and back.</summary>
    public class StartTests
    {
        /// <summary>
        /// True only once the active scene has the given name and a SceneController's current game
        /// scene is loaded and belongs to that active scene.
        /// </summary>
        static bool SceneReady(string name) =>
            SceneManager.GetActiveScene().name == name && Object.FindObjectOfType<SceneController>()?.CurrentGameScene?.IsLoaded == true
            && Object.FindObjectOfType<SceneController>().CurrentGameScene.gameObject.scene == SceneManager.GetActiveScene();

        /// <summary>The splash asks for the location, the device answers, the menu opens.</summary>
        static void ToMainMenu(string answer)
        {
            World.Boot();
            World.RunUntil(() => Object.FindObjectOfType<DialogConfirmation>() != null, what: "the location declaration");
            Object.FindObjectOfType<DialogConfirmation>().OnButtonClicked();
            // The permission answer reaches the game as a message to the GameCore clone's
            // callback, in place of the device's reply.
            GameObject.Find("GameCore(Clone)").SendMessage("permissionRequestCallbackInternal", answer);
            World.RunUntil(() => SceneReady("MainMenu"), what: "the main menu");
        }

        /// <summary>
        /// A denied answer leaves 1 stored under the ask-again key, so the game asks again; a
        /// granted answer leaves 0.
        /// </summary>
        [Theory]
        [InlineData("PERMISSION_GRANTED", 0)]
        [InlineData("PERMISSION_DENIED", 1)]
        public void SplashAsksForLocationThenOpensMainMenu(string answer, int askAgain)
        {
            ToMainMenu(answer);
            Assert.Equal(askAgain, PlayerPrefs.GetInt(GameConfigs.KEY_SHOULD_ASK_FOR_LOCATION_PERMISSION));
        }

        [Fact]
        public void StartButtonReachesPlayingGameAndExitReturnsToMenuKeepingGameCore()
        {
            ToMainMenu("PERMISSION_GRANTED");
            var core = GameObject.Find("GameCore(Clone)");
            // A fresh device shows this offer first, and choosing free play clears it before Start
            // is pressed.
            World.RunUntil(() => Object.FindObjectOfType<DialogDorbetorForever>() != null, what: "the first-launch offer");
            Object.FindObjectOfType<DialogDorbetorForever>().OnButtonFreePlayClicked();
            Object.FindObjectOfType<MainMenuScene>().OnBtnStartClicked();
            // Scene readiness alone is not enough here; the PhoenixManager must also report
            // Playing.
            World.RunUntil(() => SceneReady("Game") && Object.FindObjectOfType<PhoenixManager>().State == PhoenixManager.ConsoleState.Playing, what: "the game");

            Object.FindObjectOfType<PlayGameScene>().OnSettingButtonClick();
            World.RunUntil(() => Object.FindObjectOfType<DialogPause>() != null, what: "the pause menu");
            Object.FindObjectOfType<DialogPause>().OnMainClicked();
            World.RunUntil(() => Object.FindObjectOfType<Dialog2Buttons>() != null, what: "the exit prompt");
            Object.FindObjectOfType<Dialog2Buttons>().OnButtonNoClicked();
            World.RunUntil(() => SceneReady("MainMenu"), what: "the main menu again");
            // Going back to the menu must keep the same GameCore object and leave exactly one
            // GameManager.
            Assert.Same(core, GameObject.Find("GameCore(Clone)"));
            Assert.Single(Object.FindObjectsOfType<GameManager>());
        }
    }
}
