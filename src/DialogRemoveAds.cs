/*
 * Offers two ways to remove ads, a product for this game and a subscription for all games; both
 * run callbacks set by the opener. When enabled in the no-ads version, the dialog closes itself.
 * Start shows only the items AccountManager allows and disables the product for premium users.
 */
using UnityEngine;
using UnityEngine.UI;
using MyClasses;
using System;

public class DialogRemoveAds : BaseGameDialog
{
    public BaseGameDialog prefabRemoveAdsDescDialog;

    public Action RemoveAdsThisGame;
    public Action RemoveAdsAllGames;

    public GameObject productItem;
    public GameObject subscriptionItem;
    
    private void OnEnable()
    {
        // The check runs on every enable, not only the first.
        if(AccountManager.Instance.IsNoAdsVersion)
        {
            OnCloseClicked();
        }
    }

    private void Start()
    {
        InitItems();
    }

    public void OnButtonCloseClicked()
    {
        this.OnCloseClicked("true");
    }

    public void OnButtonThisGameClicked()
    {
        if (RemoveAdsThisGame != null)
        {
            RemoveAdsThisGame();
        }
    }

    public void OnButtonAllGameClicked()
    {
        if (RemoveAdsAllGames != null)
        {
            RemoveAdsAllGames();
        }
    }

    public void OnButtonHintClicked()
    {
        this.gameManager.DIALOG_OPENER.OpenDialog(prefabRemoveAdsDescDialog);
    }

    private void InitItems()
    {
        // Visibility and clickability are read once in Start, so later account changes do not
        // update the items.
        productItem.SetActive(AccountManager.Instance.isProductionAllowed);
        subscriptionItem.SetActive(AccountManager.Instance.isSubscriptionAllowed);

        if (productItem.activeSelf)
        {
            if (AccountManager.Instance.IsPremiumUser)
            {
                productItem.GetComponent<Button>().interactable = false;
            }
            else
            {
                productItem.GetComponent<Button>().interactable = true;
            }
        }

        if (subscriptionItem.activeSelf)
        {
            // A visible subscription item is always clickable, whatever the user's status.
            subscriptionItem.GetComponent<Button>().interactable = true;
        }
    }
}
