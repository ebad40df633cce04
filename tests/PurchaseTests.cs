using System;
using System.IO;
using System.Linq;
using MyClasses;
using OnePF;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The paid path: a purchase only a test grants (P2, G7), and the paid player's reconnect save (D3, D4).</summary>
    public class PurchaseTests
    {
        static string player;
        static AccountManager Acc => AccountManager.Instance;
        static int ServerRole() { lock (World.Server().Store.Lock) return World.Server().Store.S.Players[player].Role; }

        /// <summary>A new device and a new player of that role (the test's own call) signed in from the main menu.</summary>
        static MainMenuScene SignedInMenu(int role)
        {
            var menu = Menu.Open();
            player = Menu.SignIn(role);
            return menu;
        }

        /// <summary>The test's own grant: the store's next purchase succeeds with this purchase, which the backend holds.</summary>
        static void Grant(string sku)
        {
            var token = Guid.NewGuid().ToString("N");
            lock (World.Server().Store.Lock) World.Server().Store.S.Purchases[token] = sku;
            OpenIAB.TestPurchaseSucceeds(new Purchase { Sku = sku, Token = token, OrderId = "GPA." + token, PackageName = "com.example.game" });
        }

        /// <summary>Runs until an active T (with that title key) is open; returns the newest.</summary>
        static T Open<T>(string titleKey = null) where T : Component
        {
            T found = null;
            bool Titled(T d) => titleKey == null || string.Equals(MyLocalizationManager.LoadKey(titleKey),
                ((d as DialogConfirmation)?.txtTitle ?? (d as Dialog2Buttons)?.txtTitle)?.text, StringComparison.OrdinalIgnoreCase);
            World.RunUntil(() => (found = UnityEngine.Object.FindObjectsOfType<T>().LastOrDefault(Titled)) != null, 10, typeof(T).Name + " " + titleKey);
            return found;
        }

        [Fact]
        public void AllGamesPurchaseFromTheNoAdsButtonMakesASubscriberWithAdsOff()     // P2
        {
            var menu = SignedInMenu(0);
            Assert.True(menu.btnNoAds.interactable);
            // The connection drops while the purchase is checked: the error shows and nothing blocks another purchase.
            menu.OnNoAdsButtonClicked(null);
            Grant(GameConfigs.Android_SubscriptionItem);
            Open<DialogRemoveAds>().OnButtonAllGameClicked();
            Application.NetworkOn = false;
            Open<DialogConfirmation>("_DIALOG_TITLE_PURCHASE_NO_ADS_ERROR").OnButtonClicked();
            Application.NetworkOn = true;
            Assert.Null(GameManager.mLoadingDialog);
            menu.OnNoAdsButtonClicked(null);
            Grant(GameConfigs.Android_SubscriptionItem);
            Open<DialogRemoveAds>().OnButtonAllGameClicked();
            Open<DialogConfirmation>("_DIALOG_TITLE_PURCHASE_NO_ADS_SUCCESS").OnClose();   // the X passes the payment id as OK does
            Open<DialogConfirmation>("_REMOVE_ADS_TITLE");
            Assert.Equal(2, ServerRole());
            Assert.True(Acc.IsSubscribeUser && Acc.IsNoAdsVersion && Acc.IsLocalPaidUser);
            Assert.False(menu.btnNoAds.interactable);
        }

        [Fact]
        public void RewindOfferPurchaseRewindsAndMakesAPremiumPlayer()     // G7
        {
            SignedInMenu(0);
            PlayerPrefs.SetInt("key_rewindCount", 4);   // the fifth rewind brings the offer
            var cooldown = GameConfigs.rewindDuration;
            GameConfigs.rewindDuration = 1;
            try
            {
                AccountTests.ToGame();
                var rewind = UnityEngine.Object.FindObjectOfType<DialogRewind>();
                World.RunUntil(() => rewind.rewindButton.interactable, 3, "rewind ready");
                // The connection drops while the purchase is checked: the game comes back, ready for another purchase.
                rewind.OnRewindButtonClicked();
                Grant(GameConfigs.Android_NoAdsItem);
                Open<Dialog2Buttons>("_REWIND_IAP_HEADER").OnButtonYesClicked();
                Application.NetworkOn = false;
                Open<DialogConfirmation>("_DIALOG_TITLE_PURCHASE_NO_ADS_ERROR").OnButtonClicked();
                Application.NetworkOn = true;
                var play = UnityEngine.Object.FindObjectOfType<PlayGameScene>();
                World.RunUntil(() => GameManager.mLoadingDialog == null && play.btnPauseImage.enabled, 3, "back in the game");
                Engine.Run(0.6f);
                rewind.OnRewindButtonClicked();
                Grant(GameConfigs.Android_NoAdsItem);
                Open<Dialog2Buttons>("_REWIND_IAP_HEADER").OnButtonYesClicked();
                Open<DialogConfirmation>("_DIALOG_TITLE_PURCHASE_NO_ADS_SUCCESS").OnButtonClicked();
                Open<DialogConfirmation>("_REMOVE_ADS_TITLE");
            }
            finally { GameConfigs.rewindDuration = cooldown; }
            Assert.Equal(5, PlayerPrefs.GetInt("key_rewindCount"));
            Assert.Equal(1, ServerRole());
            Assert.True(Acc.IsPremiumUser && Acc.IsNoAdsVersion && Acc.IsLocalPaidUser);
        }

        /// <summary>A premium player (role set by the test) saves from the game's exit prompt while offline, back to the menu.</summary>
        static MainMenuScene SavedOfflineToMenu()
        {
            SignedInMenu(1);
            AccountTests.ToGame();
            InControl.InputManager.Hold(InControl.InputControlType.DPadRight, 0.3f);   // the cursor leaves the start (x 160)
            Engine.Run(0.5f);
            Application.NetworkOn = false;
            UnityEngine.Object.FindObjectOfType<PlayGameScene>().OnSettingButtonClick();
            Open<DialogPause>().OnMainClicked();
            Open<Dialog2Buttons>("_DIALOG_TITLE_EXIT_TO_MAIN_MENU").OnButtonYesClicked();
            Open<ButtonSaveSlot>().Button.onClick.Invoke();
            Open<Dialog2Buttons>("_DIALOG_TITLE_SAVE_WITHOUT_INTERNET").OnButtonYesClicked();
            World.RunUntil(() => UnityEngine.Object.FindObjectOfType<MainMenuScene>() is { IsLoaded: true }, 10, "menu");
            Assert.True(Acc.HasLocalSaveForReconnect && Acc.GameSaveManager.IsExist(-1));
            return UnityEngine.Object.FindObjectOfType<MainMenuScene>();
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void MenuPromptResumesTheOfflineSaveOrStartsOverDeletingIt(bool resume)     // D3
        {
            SavedOfflineToMenu().OnBtnStartClicked();
            var prompt = Open<Dialog2Buttons>("_DIALOG_TITLE_HAVE_LOCAL_SAVE_NO_INTERNET");
            if (resume) prompt.OnButtonYesClicked(); else prompt.OnButtonNoClicked();
            PhoenixManager pm = null;
            World.RunUntil(() => (pm = UnityEngine.Object.FindObjectOfType<PhoenixManager>())?.State == PhoenixManager.ConsoleState.Playing, 10, "game");
            Engine.Frame();
            var frame = pm.GetRawImgData();
            int cursor = Enumerable.Range(0, 320).First(x => frame[(120 * 320 + x) * 4] == 255) + 2;
            Assert.Equal(resume, cursor > 160);   // resumed where it was saved, or a new game
            Assert.False(Acc.HasLocalSaveForReconnect);
            Assert.Equal(resume, Acc.GameSaveManager.IsExist(-1));
        }

        [Fact]
        public void BackOnlineThePromptUploadsTheOfflineSaveToACloudSlot()     // D4
        {
            SavedOfflineToMenu();
            var save = File.ReadAllBytes(Acc.GameSaveManager.GetSlotPath(-1));
            Application.NetworkOn = true;
            Open<Dialog2Buttons>("_DIALOG_TITLE_CONNECTION_DETECTED").OnButtonYesClicked();
            Open<ButtonSaveSlot>().Button.onClick.Invoke();
            World.RunUntil(() => !Acc.HasLocalSaveForReconnect && GameManager.mLoadingDialog == null, 10, "upload");
            // The last slot was tapped: its cell is listed after those the slots before it get.
            lock (World.Server().Store.Lock) Assert.Equal(save, World.Server().Store.S.Cells.Last(c => c.PlayerId == player).File);
            Assert.False(Acc.GameSaveManager.IsExist(-1));
        }
    }
}
