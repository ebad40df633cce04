/*
 * A loading dialog whose title and button text can come from a JSON object in its load data. Its
 * button runs a cancel callback and then closes the dialog, while FinishedLoading closes it
 * without any callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using MoPubInternal.ThirdParty.MiniJSON;
public class DialogLoading : BaseGameDialog
{
    GameObject mCanvas;
    public Text txtTitle;

    public Text txtButtonDone;
    public Action<String> loadingCancelAction;

    public override void OnLoaded(string data)
    {
        
        if (!string.IsNullOrEmpty(data))
        {
            // If the data is not a JSON object, the result is not an IDictionary and both texts
            // stay as they were. For example, {"title":"Saving"} sets only the title.
            IDictionary dict = Json.Deserialize(data) as IDictionary;

            if (dict != null)
            {
                if (dict.Contains("title"))
                {
                    txtTitle.text = (string)dict["title"];
                }
                if (dict.Contains("btn-text-1"))
                {
                    txtButtonDone.text = (string)dict["btn-text-1"];
                }
            }
        }
    }

    public void SetActiveButton(bool status)
    {
        txtButtonDone.transform.parent.gameObject.SetActive(status);
    }

    public void OnButtonClicked()
    {
        if (loadingCancelAction != null)
        {
            // The cancel callback runs before the close request, and it always receives "cancel".
            loadingCancelAction.Invoke("cancel");
        }
        OnCloseClicked("true");
    }

    public void FinishedLoading(string data = null)
    {
        OnCloseClicked("true");
    }
}
