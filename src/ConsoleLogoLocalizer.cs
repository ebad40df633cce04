/*
 * Sets the Image sprite on Start by comparing the account's country code with each Region's code
 * without regard to case, falling back to defaultLogo.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConsoleLogoLocalizer : MonoBehaviour
{
    [System.Serializable]
    public class Region
    {
        public string countryCode;
        public Sprite logo;
    }

    public Region[] region;
    public Sprite defaultLogo;
    private Image consoleLogo;

    // Use this for initialization
    void Start()
    {
        consoleLogo = GetComponent<Image>();
        string myCountryCode = AccountManager.Instance.Country;
        consoleLogo.sprite = defaultLogo;
        // The loop does not stop at a match, so if two regions share a code, the later one's logo
        // wins.
        for (int i = 0; i < region.Length; i++)
        {
            if (myCountryCode.ToLower().Equals(region[i].countryCode.ToLower()))
            {
                consoleLogo.sprite = region[i].logo;
            }
        }
    }
}
