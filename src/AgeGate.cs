/*
 * Shows the main menu only after a birth date has passed an age check, and remembers the pass in
 * PlayerPrefs. On Start, a stored pass hides the gate and shows mainMenu at once. Otherwise
 * OnBtnAgeEnterClicked parses the three fields, checks the date with IsValidDate and requires
 * about four years of age. A pass stores the date and the flag, shows the menu, plays "Close" and
 * deactivates the gate 0.3 s later; a failure empties the fields.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class AgeGate : MonoBehaviour
{

    public GameObject mainMenu;

    private const string key_age_avaliable = "key_age_avaliable";
    private const string key_age_day = "key_age_day";
    private const string key_age_month = "key_age_month";
    private const string key_age_year = "key_age_year";
    public InputField lbDay;
    public InputField lbMonth;
    public InputField lbYear;
    public Animator mainAgeGateAnimator;

    /// <summary>
    /// Stored as an int because PlayerPrefs has no bool; any value above 0 reads as true, and a
    /// missing key reads as 0, so false.
    /// </summary>
    public static bool IsAgeAvaliable
    {
        get { return PlayerPrefs.GetInt(key_age_avaliable, 0) > 0; }
        set { PlayerPrefs.SetInt(key_age_avaliable, value ? 1 : 0); }
    }

    void Start()
    {
        if (IsAgeAvaliable)
        {
            gameObject.SetActive(false);
            mainMenu.SetActive(true);
        }
    }

    /// <summary>
    /// Called by name through Invoke, so renaming it breaks that string.
    /// </summary>
    void SetActiveFalse()
    {
        gameObject.SetActive(false);
    }

    public void OnBtnAgeEnterClicked()
    {
        bool isValidAge = false;
        int enterDay = 0;
        int enterMonth = 0;
        int enterYear = 0;

        if (int.TryParse(lbDay.text, out enterDay))
        {
            if (int.TryParse(lbMonth.text, out enterMonth))
            {
                if (int.TryParse(lbYear.text, out enterYear))
                {
                    // The DateTime constructor throws on values such as day 31 in April, so the
                    // date is checked before it is built.
                    if (IsValidDate(enterYear, enterMonth, enterDay))
                    {
                        DateTime dateEnter = new DateTime(enterYear, enterMonth, enterDay);
                        DateTime now = DateTime.Now;
                        TimeSpan timeSpan = now - dateEnter;
                        // The cast applies to TotalDays before the division, so this is integer
                        // division by 365 that ignores leap days: 1500 days gives 4 and passes,
                        // 1459 gives 3 and fails. A future date gives a negative span and fails.
                        int years = (int) timeSpan.TotalDays / 365;
                        
                        if (years >= 4)
                            isValidAge = true;
                    }
                }
            }
        }

        if (isValidAge == true)
        {
            PlayerPrefs.SetInt(key_age_day, enterDay);
            PlayerPrefs.SetInt(key_age_month, enterMonth);
            PlayerPrefs.SetInt(key_age_year, enterYear);

            IsAgeAvaliable = true;
            mainMenu.SetActive(true);
            mainAgeGateAnimator.Play("Close");
            // The delay leaves time for the Close animation before the object is switched off.
            Invoke("SetActiveFalse", 0.3f);
        }
        else
        {
	    	PhoenixDebug.Log("clear");
            lbDay.text = string.Empty;
            lbMonth.text = string.Empty;
            lbYear.text = string.Empty;
        }
    }

    public bool IsValidDate(int year, int month, int day)
    {
        // Keeping the year within 1 to 9999 and checking the month first stops DaysInMonth from
        // throwing.
        if (year >= DateTime.MinValue.Year && year <= DateTime.MaxValue.Year)
        {
            if (month < 1 || month > 12)
                return false;

            if (day < 1 || day > DateTime.DaysInMonth(year, month))
                return false;

            return true;
        }

        return false;
    }
}
