/*
 * Offers a purchase that removes ads for this game, with restore and free-play options. On enable
 * the dialog closes itself if the main menu asks to hide it, and it fills its title and message
 * from localization. Start, and then every Update, reads the store price from the IAPManager given
 * through SetupIAPManager. When the store reports an invalid value, the AccountManager premium
 * price is used and the button just says "BUY". Update also calls Refresh while the user is signed
 * in, and Refresh grays out the buy button unless a subscription or purchase is still open. The
 * buy and restore actions check connection and sign-in first, and the actual purchase runs through
 * the RemoveAdsThisGame callback set by the opener.
 */
using UnityEngine;
using System;
using MyClasses;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;

public class DialogDorbetorForever : BaseGameDialog
{
    public BaseGameDialog mPrefabRemoveAdsDescDialog;
    public MyUGUIButton mBuyFor;
    /// <summary>
    /// Default price label. It is shown as is when no IAPManager was set, since "$1.99" does not
    /// contain the invalid marker.
    /// </summary>
    private string iapPrice = "$1.99";
    private IAPManager iapManager;
    private bool isLoadedPrice = false;

    public Text title;
    public Text txtRestorePurchase;
    public Text txtMessage;
    public GameObject restorePurchase;

    /// <summary>
    /// Set by the opener and invoked only by OnButtonBuyPremiumClicked; while it is null, buying
    /// does nothing.
    /// </summary>
    public Action RemoveAdsThisGame;

    /// <summary>
    /// Refresh logs the role breakdown only once per instance, because Update calls Refresh every
    /// frame.
    /// </summary>
    private bool isRoleLogged = false;

    /// <summary>
    /// Must be called before Start for the store price to be read; otherwise the default price is
    /// shown.
    /// </summary>
    public void SetupIAPManager( IAPManager _iapM )
    {
        iapManager = _iapM;
    }

    private void OnEnable()
    {
        PhoenixDebug.Log( "TPX - CHECKING DORBETOR FOREVER OPENING" );

        // Assumes a MainMenuScene exists. The rest of OnEnable still runs after OnCloseClicked.
        if (FindObjectOfType<MainMenuScene>().hideDorbetorForever) {
            OnCloseClicked();
        }

        this.title.text = string.Format (MyLocalizationManager.LoadKey("_DORBETOR_FOREVER_TITLE"), AccountManager.Instance.GameTitle).ToUpper ();

        // The restore entry is hidden again every time the dialog is enabled.
        restorePurchase.SetActive(false);

        // The localized message receives the constant 2 as its first placeholder.
        this.txtMessage.text = string.Format(MyLocalizationManager.LoadKey("_DORBETOR_FOREVER_MESSAGE"), 2);
    }

    private void Start()
    {
        if (iapManager != null)
        {
            iapPrice = iapManager.GetPriceFromSKUDetails("RemoveAdsThisGame");
        }

        // "InvalidValue" marks a store price that is not available. The server premium price is
        // then kept in iapPrice, but the button shows only "BUY", without a price.
        if(iapPrice.Contains("InvalidValue"))
        {
            iapPrice = AccountManager.Instance.PremiumPrice;
            PhoenixDebug.Log("Dorbetor4EverDebug - Query GameServer price=" + iapPrice);
            mBuyFor.SetText("BUY");
        }
        else
        {
            mBuyFor.SetText(string.Format(MyLocalizationManager.LoadKey("_DORBETOR_FOREVER_BUY_FOR"), iapPrice));
        }
    }

    private void Update()
    {
        // The lookup is repeated every frame, so the label switches to the store price as soon as
        // it becomes available.
        if (iapManager != null)
        {
            iapPrice = iapManager.GetPriceFromSKUDetails("RemoveAdsThisGame");
        }

        if (iapPrice.Contains("InvalidValue"))
        {
            iapPrice = AccountManager.Instance.PremiumPrice;
            PhoenixDebug.Log("Dorbetor4EverDebug - Query GameServer price=" + iapPrice);
            mBuyFor.SetText("BUY");
        }
        else
        {
            mBuyFor.SetText(string.Format(MyLocalizationManager.LoadKey("_DORBETOR_FOREVER_BUY_FOR"), iapPrice));
        }

        // Refresh runs only while the button component is enabled and the user is signed in.
        if (mBuyFor.enabled && AccountManager.Instance.IsAuthenticated) {
            Refresh ();
        }
    }

    public void OnButtonHintClicked()
    {
        DialogRemoveDescAds descAdsDialog = (DialogRemoveDescAds)this.gameManager.DIALOG_OPENER.OpenDialog(
            mPrefabRemoveAdsDescDialog);
        descAdsDialog.SetCloseAll(false);
    }

    /// <summary>
    /// isAdsVersion is true only in the no-ads version when the user is not both premium and
    /// allowed subscriptions. In that case an "already no ads" notice is shown. Otherwise a
    /// connection is required, then sign-in, and only then is the restore handed to the game scene
    /// component.
    /// </summary>
    public void OnButtonRestorePurchaseClicked(bool isConnected)
    {
        var isAdsVersion = true;
        if (AccountManager.Instance.IsNoAdsVersion)
        {
            if (AccountManager.Instance.IsPremiumUser && AccountManager.Instance.isSubscriptionAllowed)
            {
                isAdsVersion = false;
            }
        }else
        {
            isAdsVersion = false;
        }

        if (isAdsVersion)
        {
            var title = MyLocalizationManager.LoadKey("_DIALOG_TITLE_RESTORE_PURCHASE_NO_ADS_ALREADY");
            var body = MyLocalizationManager.LoadKey("_DIALOG_CONTENT_RESTORE_PURCHASE_NO_ADS_ALREADY");
            gameManager.CreateConfirmationDialog(string.Empty, title, body);
        }
        else if (!NetworkManager.Instance.IsConnect)
        {
            // The retry callback takes a bool, so after a reconnect this same method is called
            // again.
            NetworkManager.Instance.onRetryCallback = OnButtonRestorePurchaseClicked;
            gameManager.CreateNoInternetSignInRequiredDialog(NetworkManager.Instance.OnConnectionRetry, null, null, true);
        }
        else if (!AccountManager.Instance.IsAuthenticated)
        {
            ServicesManager.Instance.ShowRequiredSignIn();
        }
        else
        {
            var mainMenuScene = FindObjectOfType<MainMenuScene>();
            if (mainMenuScene != null && mainMenuScene.GameSceneComponent != null)
            {
                mainMenuScene.GameSceneComponent.RestorePurchase();
            }
        }
    }

    public void OnButtonFreePlayClicked()
    {
        // Closes with the same "true" argument that PurchaseSuccess uses.
        this.OnCloseClicked("true");
    }

    public void OnButtonBuyPremiumClicked(bool tmp)
    {
        if(!NetworkManager.Instance.IsConnect)
        {
            NetworkManager.Instance.onRetryCallback = OnButtonBuyPremiumClicked;
            gameManager.CreateNoInternetSignInRequiredDialog( NetworkManager.Instance.OnConnectionRetry, null, null, this );
        }
        else if (!AccountManager.Instance.IsAuthenticated)
        {
            ServicesManager.Instance.ShowRequiredSignIn();
            // Records in AccountManager that a purchase was requested before sign-in.
            AccountManager.Instance.buyAfterLogin = true;
        }
        else
        {
            // A purchase goes ahead only if a subscription is allowed and not yet held, or a
            // one-time product is allowed and not yet owned. For example, a premium user with no
            // subscription option gets nothing.
            if ((AccountManager.Instance.isSubscriptionAllowed && !AccountManager.Instance.IsSubscribeUser)
                             || (AccountManager.Instance.isProductionAllowed && !AccountManager.Instance.IsPremiumUser))
            {
                if (RemoveAdsThisGame != null)
                {
                    RemoveAdsThisGame();
                }
            }            
        }
    }

    /// <summary>
    /// Uses the same condition as a purchase, but a paid user always gets a disabled button,
    /// whatever the subscription and product flags say.
    /// </summary>
    public void Refresh() {
        bool enable = false;
        if (!AccountManager.Instance.IsPaidUser) {
            if ((AccountManager.Instance.isSubscriptionAllowed && !AccountManager.Instance.IsSubscribeUser)
                || (AccountManager.Instance.isProductionAllowed && !AccountManager.Instance.IsPremiumUser)) {
                enable = true;
            }
        } 

        if (!isRoleLogged) {
            PhoenixDebug.Log ("TPX - DEBUG USER ROLE \n " +
                "!AccountManager.Instance.IsPaidUser : " + (!AccountManager.Instance.IsPaidUser) + "\n " +
                "(AccountManager.Instance.isSubscriptionAllowed && !AccountManager.Instance.IsSubscribeUser) : " +
                (AccountManager.Instance.isSubscriptionAllowed) + " && " + (!AccountManager.Instance.IsSubscribeUser) + "\n " +
                " (AccountManager.Instance.isProductionAllowed && !AccountManager.Instance.IsPremiumUser) : " + 
                (AccountManager.Instance.isProductionAllowed) + " && " + (!AccountManager.Instance.IsPremiumUser));
            isRoleLogged = true;
        }

        // The gray look and the enabled state are always set to opposite values of the same flag.
        mBuyFor.SetGray (!enable);
        mBuyFor.SetEnable (enable);
    }

    public void PurchaseSuccess()
    {
        this.OnCloseClicked("true");
    }

}
