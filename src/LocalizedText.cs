/*
 * On Awake, replaces a Text component's string with the localized value for keyValue. An empty key
 * or a missing Text leaves the text unchanged, and the Text found is cached after the first
 * success.
 */
using UnityEngine;
using UnityEngine.UI;

public class LocalizedText : MonoBehaviour
{
    public string keyValue;
    private Text text;

    public void Awake()
    {
        LocalizeText(keyValue);
    }

    /// <summary>
    /// The parameter hides the field, so passing a key here does not change keyValue.
    /// </summary>
    public void LocalizeText(string keyValue)
    {
        if (string.IsNullOrEmpty(keyValue))
        {
            return;
        }

        if (text == null)
        {
            text = gameObject.GetComponent<Text>();

            if (text == null)
            {
                return;
            }
        }

        text.text = MyClasses.MyLocalizationManager.LoadKey(keyValue);
    }
}
