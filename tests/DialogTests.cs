/*
 * Exercises the menu's dialogs by calling the same handlers a player's taps reach, then checks the
 * dialog stack, texts, sprites, stored prefs and printed lines. Each test builds a fresh main menu
 * with Menu.Open, or a running game with Game.Start, and reads the stack top first through
 * Menu.Dialogs and Menu.Top. Time moves only through Engine.Run, Engine.Frame and World.RunUntil,
 * so animations, button locks and network answers are stepped explicitly. Application.NetworkOn
 * switches the network on and off, and Printed counts log lines.
 */
using System.Linq;
using InControl;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>The dialog base, the standard dialogs and the settings dialog's rows (ids of ../shared/inventory/JOBS.md).</summary>
    public class DialogTests
    {
        /// <summary>
        /// Looks the key up through Menu.L, so expectations use the same localized text the dialogs
        /// load.
        /// </summary>
        static string L(string key) => Menu.L(key);

        /// <summary>
        /// Opens settings by the main menu button; the result is null if some other dialog ends up
        /// on top, because Menu.Top looks only at the top.
        /// </summary>
        static DialogSettings Settings(MainMenuScene menu)
        {
            menu.OnBtnSettingsClicked();
            return Menu.Top<DialogSettings>();
        }

        [Fact]   // S4; a dialog that refuses the back key stays
        public void DialogsStackOverTheDimmedMenuAndCloseTopFirst()
        {
            var menu = Menu.Open();
            var settings = Settings(menu);
            var confirm = menu.GameManager.CreateConfirmationDialog("", "Title", "Text");
            Assert.Equal(new BaseGameDialog[] { confirm, settings }, Menu.Dialogs);
            // Pushing a second dialog hides the one beneath it, takes the menu out of the
            // foreground and turns touch controls off.
            Assert.False(menu.IsForeground || settings.gameObject.activeSelf || TouchManager.ControlsEnabled);
            var overlay = menu.canvas.transform.Find("Overlay");
            // The dim overlay must sit directly under the top dialog in sibling order, so the
            // dialog draws over it and the rest is dimmed.
            Assert.Equal(overlay.GetSiblingIndex() + 1, confirm.transform.GetSiblingIndex());
            // Overlay alpha is compared to two decimal places, the precision argument of
            // Assert.Equal.
            Assert.Equal(0.6f, overlay.GetComponent<Image>().sprite.texture.GetPixel(0, 0).a, 2);
            Engine.Run(0.35f);
            Assert.Equal(Vector3.one, confirm.transform.localScale);

            confirm.CanBeClosedByPhysicalBackBtn = false;
            Input.Press(KeyCode.Escape);
            Engine.Frame();
            Assert.Same(confirm, Menu.Top<DialogConfirmation>());
            confirm.CanBeClosedByPhysicalBackBtn = true;
            Input.Press(KeyCode.Escape);
            // 0.6 s covers the close; Unity's overloaded == then reports the destroyed dialog as
            // null, and settings is active again.
            Engine.Run(0.6f);
            Assert.True(confirm == null && settings.gameObject.activeSelf);
            Assert.Equal(new BaseGameDialog[] { settings }, Menu.Dialogs);
            settings.OnClickClose();
            Assert.True(menu.IsForeground);

            int closed = 0;   // the X closes all dialogs: the top one is closed once
            var ask = menu.GameManager.CreateYesNoDialog("", "Title", "Text", "Go", "Stay");
            // The counter shows that the close-all path calls the top dialog's backBtnCloseAction
            // exactly once before the stack empties.
            ask.backBtnCloseAction = _ => closed++;
            ask.OnCloseAllDialog();
            Assert.Equal(1, closed);
            Assert.Empty(Menu.Dialogs);
        }

        [Fact]   // S5; without callbacks a button only closes
        public void YesNoDialogShowsItsTextsAndColourAndAnswersWithItsData()
        {
            var menu = Menu.Open();
            string answer = null;
            // The first argument is the dialog's data: its positiveColor field picks the Yes
            // button sprite, and the same string is passed back unchanged to the callback.
            var ask = menu.GameManager.CreateYesNoDialog("{\"positiveColor\":\"Green\"}", "Title", "Text", "Go", "Stay", d => answer = d);
            Assert.Equal(new[] { "Title", "Text", "Go", "Stay" }, new[] { ask.txtTitle, ask.txtContent, ask.txtButtonNamePositive, ask.txtButtonNameNegative }.Select(t => t.text));
            // The colour name becomes an index into backgroundSprites through the BackgroundColor
            // enum.
            Assert.Same(ask.backgroundSprites[(int)Dialog2Buttons.BackgroundColor.Green], ask.bgPositiveButton.sprite);
            ask.OnButtonYesClicked();
            Assert.Equal("{\"positiveColor\":\"Green\"}", answer);
            menu.GameManager.CreateYesNoDialog("", "Title", "Text", "Go", "Stay").OnButtonNoClicked();
            Assert.Empty(Menu.Dialogs);
        }

        [Fact]   // T1
        public void MenuSettingsShowTheRowsOfItsTypesButCloudSaveAndTheLabelsOfTheState()
        {
            // The prefs hook runs before boot, so the rows are built with social networks already
            // available.
            var settings = Settings(Menu.Open(() => AgeGatePolicy.IsSocialNetworksAvailable = true));
            Engine.Frame();
            // Enumerating a Transform yields its children in hierarchy order, so the expected
            // names are also the on-screen order of the active rows.
            var shown = settings.mGroupButton.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name);
            Assert.Equal(new[] { "GooglePlus", "Invite", "Music", "RestorePurchases", "ControlSettings", "Information", "SendMessage", "Filter" }, shown);
            // Signed out and with default prefs, cloud save reads Off and music reads On.
            Assert.Equal((L("_SETTINGS_CLOUD_OFF"), L("_SETTINGS_MUSIC_ON")), (settings.mTxtCloud.text, settings.mTxtSound.text));
            settings.OnClickClose();
            Assert.Empty(Menu.Dialogs);
        }

        [Theory]   // T2; in the game (no music clip given) the music is not restarted
        [InlineData(false)]
        [InlineData(true)]
        public void SoundRowTurnsSoundOffAndOnAndRestartsTheMenuMusic(bool inGame)
        {
            DialogSettings settings;
            if (inGame)
            {
                Game.Start().OnSettingButtonClick();
                Menu.Top<DialogPause>().OnOptionsClicked();
                settings = Menu.Top<DialogSettings>();
            }
            else settings = Settings(Menu.Open());
            var music = Object.FindObjectOfType<AudioController>().audioSource;
            settings.OnClickSound();
            // Each tap flips SoundSetting between 0 and 1 and relabels the row in the same step.
            Assert.Equal((0, L("_SETTINGS_MUSIC_OFF")), (PlayerPrefs.GetInt("SoundSetting"), settings.mTxtSound.text));
            settings.OnClickSound();
            Engine.Run(0.4f);
            Assert.Equal((1, L("_SETTINGS_MUSIC_ON")), (PlayerPrefs.GetInt("SoundSetting"), settings.mTxtSound.text));
            // The clip is read after 0.4 s: in the menu it is the animator's background music, and
            // in the game it is null.
            Assert.Same(inGame ? null : Object.FindObjectOfType<MainMenuAnimator>().backgroundMusic, music.clip);
        }

        [Fact]   // C5
        public void ControlsRowOpensTheControlsHubAndItsHandheldView()
        {
            var settings = Settings(Menu.Open());
            settings.OnClickControl();
            var controls = Menu.Top<DialogControls>();
            Assert.True(controls.layout3.activeSelf && !controls.layout6.activeSelf);
            controls.OnBtnHanheldClicked();
            // Back from the handheld view must land on the same hub instance.
            Menu.Top<DialogControlsHandheld>().OnBtnBackClicked();
            Assert.Same(controls, Menu.Top<DialogControls>());
            controls.OnButtonCloseClicked();
            Assert.Empty(Menu.Dialogs);
        }

        [Fact]   // D5; signed out, the row asks to sign in, also after an offline Try again
        public void CloudRowTurnsCloudSaveOffAndOnForASignedInPlayer()
        {
            var settings = Settings(Menu.Open());
            settings.OnClickCloud();
            Assert.Equal(L("_DIALOG_TITLE_SIGN_IN_REQUIRED"), Menu.Top<Dialog2Buttons>().txtTitle.text);
            Menu.Top<Dialog2Buttons>().OnButtonNoClicked();
            Application.NetworkOn = false;   // offline, Try again comes back to the row
            settings.OnClickCloud();
            // Network is restored before Try again, so the retry gets through and the row asks to
            // sign in again, which RunUntil waits for.
            Application.NetworkOn = true;
            Menu.Top<Dialog2Buttons>().OnButtonYesClicked();
            World.RunUntil(() => Menu.Top<Dialog2Buttons>()?.txtTitle.text == L("_DIALOG_TITLE_SIGN_IN_REQUIRED"), 2, "the sign-in prompt");
            Menu.Top<Dialog2Buttons>().OnButtonNoClicked();
            Menu.SignIn();
            settings.OnClickCloud();
            // Once signed in, taps toggle key_cloud_save, first to 0 and then to 1, and the label
            // follows the stored value.
            Assert.Equal((0, L("_SETTINGS_CLOUD_OFF")), (PlayerPrefs.GetInt("key_cloud_save"), settings.mTxtCloud.text));
            settings.OnClickCloud();
            Assert.Equal((1, L("_SETTINGS_CLOUD_ON")), (PlayerPrefs.GetInt("key_cloud_save"), settings.mTxtCloud.text));
        }

        [Fact]   // P4; a subscriber's no-ads build is told there is nothing to restore
        public void RestoreRowConfirmsThePremiumRoleTheServerHolds()
        {
            var settings = Settings(Menu.Open());
            // The role is stored on the server for the new player before sign-in. Role 1 gets the
            // remove-ads confirmation, and role 2 gets the already-no-ads title.
            Menu.SignIn(role: 1);
            settings.OnClickRestore(true);
            // Restore answers asynchronously, so the test waits for the confirmation instead of
            // reading the top at once.
            var done = Menu.WaitTop<DialogConfirmation>("the restore result");
            Assert.Equal((L("_REMOVE_ADS_TITLE"), L("_DIALOG_CONTENT_REMOVE_ADS_THIS_GAME")), (done.txtTitle.text, done.txtContent.text));
            done.OnButtonClicked();
            ServicesManager.Instance.SignOut();
            Menu.SignIn(role: 2);
            settings.OnClickRestore(true);
            Assert.Equal(L("_DIALOG_TITLE_RESTORE_PURCHASE_NO_ADS_ALREADY"), Menu.Top<DialogConfirmation>().txtTitle.text);
        }

        [Fact]   // W4; with no web view manager FAQ is greyed and the pages open nothing
        public void InformationRowOpensThePagesAndTheCredits()
        {
            var menu = Menu.Open();
            var settings = Settings(menu);
            settings.OnClickInformation(true);
            var info = Menu.Top<DialogInformation>();
            Assert.True(info.mFAQ.GetComponent<Button>().interactable);
            // Capture starts here, so only lines from the page taps are counted.
            using var log = new Printed();
            info.OnBtnTermsOfServiceClicked(true);
            Assert.Equal(1, log.Count("ChromeCustomTabs.ShowCustomTab(\"" + Object.FindObjectOfType<WebviewManager>().LinkTermsOfService + "\")"));
            info.OnBtnCreditsClicked(true);
            var credits = Menu.Top<DialogCredit>().contentText.text;
            // The localized text of each of the four credit keys must appear in the credits body.
            Assert.All(new[] { "_CREDITS_PUBLISHER", "_CREDITS_DEVELOPER", "_CREDITS_CALDEZA_TEAM", "_CREDITS_SOE_QA" }, k => Assert.Contains(L(k), credits));
            info.OnButtonCloseClicked();
            Object.Destroy(Object.FindObjectOfType<WebviewManager>());
            // Object.Destroy takes effect at the end of the frame, so one frame passes before the
            // dialog is reopened without the manager.
            Engine.Frame();
            Settings(menu).OnClickInformation(true);
            info = Menu.Top<DialogInformation>();
            Assert.False(info.mFAQ.GetComponent<Button>().interactable);
            info.OnBtnTermsOfServiceClicked(true);
            // The same log spans both taps, so a count still at 1 holds only the line from the
            // first tap.
            Assert.Equal(1, log.Count("ChromeCustomTabs.ShowCustomTab("));
        }

        [Fact]   // W5; an empty message keeps Send greyed
        public void SendMessageDialogEnablesSendOnceAnAddressAndAMessageAreTyped()
        {
            var menu = Menu.Open();
            menu.OnBtnEmailClicked();
            var form = Menu.Top<DialogSendMessage>();
            Engine.Frame();
            form.inputEmail.text = "fan@example.com";
            // The change handlers are called by hand after each text is set; Send needs both an
            // address and a message.
            form.OnEmailFieldChange(form.inputEmail.text);
            Assert.False(form.btnSend.interactable);
            form.inputMessage.text = "Hello";
            form.OnMessageFieldChange(form.inputMessage.text);
            Assert.True(form.btnSend.interactable);
            form.OnBtnSendClicked();
            Assert.Empty(Menu.Dialogs);
        }

        [Fact]   // L5; offline the retry dialog, whose Try again (U1) invites once back online
        public void InviteRowOfflineOffersARetryThatSendsTheFacebookAppInvite()
        {
            var settings = Settings(Menu.Open());
            Application.NetworkOn = false;
            using var log = new Printed();
            settings.OnClickInvite(true);
            var retry = Menu.Top<Dialog2Buttons>();
            Assert.Equal(L("_DIALOG_CONTENT_NO_INTERNET_SIGN_IN_REQUIRED_FB"), retry.txtContent.text);
            Application.NetworkOn = true;
            retry.OnButtonYesClicked();
            // The invite is printed with GameConfigs.facebookAppLinkURL once Try again runs
            // online.
            World.RunUntil(() => log.Count("facebook app invite " + GameConfigs.facebookAppLinkURL) == 1, 2, "the invite");
        }
    }
}
