using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

namespace MyClasses
{
    /// <summary>
    /// Localized texts by key, read once from the table Resources/Localization/en: a CSV whose
    /// first row is a header and whose rows are "KEY,text". A key the table lacks comes back as
    /// the key itself, so a missing text shows up as its key on screen.
    /// </summary>
    public static class MyLocalizationManager
    {
        private const string TABLE_PATH = "Localization/en";
        private const string CREDITS_KEY = "_CREDITS";

        private static Dictionary<string, string[]> mTable;

        private static Dictionary<string, string[]> Table
        {
            get
            {
                if (mTable == null)
                {
                    TextAsset asset = Resources.Load<TextAsset>(TABLE_PATH);
                    if (asset != null)
                    {
                        mTable = MyCSV.DeserializeByRowAndRowName(asset.text, true);
                    }
                    else
                    {
                        Debug.LogError("[MyLocalizationManager] missing table Resources/" + TABLE_PATH);
                        mTable = new Dictionary<string, string[]>();
                    }
                }
                return mTable;
            }
        }

        /// <summary>
        /// The text for the key, e.g. "_DIALOG_BUTTON_OK" gives "OK". Texts that take arguments
        /// hold {0}, {1}... for string.Format.
        /// </summary>
        public static string LoadKey(string key)
        {
            string[] row;
            if (key != null && Table.TryGetValue(key, out row) && row.Length > 0)
            {
                return row[0];
            }
            return key;
        }

        /// <summary>
        /// Replaces each prefix+KEY token (KEY of letters, digits and '_') by LoadKey(KEY), e.g.
        /// with prefix "[loc]": "Now 5 [loc]_YEARS_OLD." gives "Now 5 years old.".
        /// </summary>
        public static string LocalizeKeys(string text, string prefix)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(prefix))
            {
                return text;
            }
            return Regex.Replace(text, Regex.Escape(prefix) + "([A-Za-z0-9_]+)", match => LoadKey(match.Groups[1].Value));
        }

        /// <summary>
        /// The credits text, with {0} to {3} where DialogCredit puts the publisher, developer,
        /// team and QA headings.
        /// </summary>
        public static string GetCredits()
        {
            return LoadKey(CREDITS_KEY);
        }
    }
}
