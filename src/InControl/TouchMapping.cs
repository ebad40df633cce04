/*
 * Persists and restores a screen-ratio position for each touch control in Unity PlayerPrefs, one
 * string key per control. SaveTouchMap writes the ratio as text, LoadTouchMap parses it back, and
 * clearPrefs deletes the stored keys. A ratio that was never saved or was cleared comes back from
 * LoadTouchMap as (PositiveInfinity, PositiveInfinity), which callers can test to mean "not set".
 */
using UnityEngine;

namespace InControl
{
    public static class TouchMapping
    {
        /// <summary>
        /// Only DPAD and the A, B and C buttons have storage keys; BUTTON_MENU and BUTTON_OPTION
        /// are ignored by SaveTouchMap and always load as the infinity pair.
        /// </summary>
        public enum TOUCH_MAP
        {
            DPAD,
            BUTTON_A,
            BUTTON_B,
            BUTTON_C,
            BUTTON_MENU,
            BUTTON_OPTION
        }

        /// <summary>
        /// These strings are the PlayerPrefs keys, so changing one makes values saved under the old
        /// key unreachable.
        /// </summary>
        public static string DPad_MapSlot = "DPAD_mapping";
        public static string BtnA_MapSlot = "BtnA_mapping";
        public static string BtnB_MapSlot = "BtnB_mapping";
        public static string BtnC_MapSlot = "BtnC_mapping";

        /// <summary>
        /// マッピング情報を保存する
        /// 保存するのはマッピング元の比率
        /// Screen.height, isLandscapeはマッピング先のため保存しない
        /// </summary>
        public static void SaveTouchMap( TOUCH_MAP map, Vector2 ratio )
        {
            // Each case stores "x;y" and calls PlayerPrefs.Save at once, so the value is on disk
            // before returning; e.g. (0.25, 0.8) becomes "0.25;0.8" in a culture using '.' as the
            // decimal separator.
            switch(map)
            {
                case TOUCH_MAP.DPAD:
                    PlayerPrefs.SetString(DPad_MapSlot, ratio.x.ToString() + ";" + ratio.y.ToString());
                    PlayerPrefs.Save ();
                   break;

                case TOUCH_MAP.BUTTON_A:
                    PlayerPrefs.SetString(BtnA_MapSlot, ratio.x.ToString() + ";" + ratio.y.ToString());
                    PlayerPrefs.Save ();
                    break;

                case TOUCH_MAP.BUTTON_B:
                    PlayerPrefs.SetString(BtnB_MapSlot, ratio.x.ToString() + ";" + ratio.y.ToString());
                    PlayerPrefs.Save();
                    break;

                case TOUCH_MAP.BUTTON_C:
                    PlayerPrefs.SetString(BtnC_MapSlot, ratio.x.ToString() + ";" + ratio.y.ToString());
                    PlayerPrefs.Save ();
                    break;
            }
        }

        /// <summary>
        /// PlayerPrefから比率を取得する
        /// </summary>
        public static Vector2 LoadTouchMap(TOUCH_MAP map)
        {
            // Stays empty for controls without a key, so the later check skips PlayerPrefs and
            // returns the infinity pair.
            string key = string.Empty;
            switch(map)
            {
                case TOUCH_MAP.DPAD:
                    key = DPad_MapSlot;
                    break;

                case TOUCH_MAP.BUTTON_A:
                    key = BtnA_MapSlot;
                    break;

                case TOUCH_MAP.BUTTON_B:
                    key = BtnB_MapSlot;
                    break;

                case TOUCH_MAP.BUTTON_C:
                    key = BtnC_MapSlot;
                    break;
            }

            if (key.CompareTo(string.Empty) != 0)
            {
                string ratios = PlayerPrefs.GetString(key, string.Empty );
                if (string.IsNullOrEmpty(ratios))
                    return new Vector2(float.PositiveInfinity, float.PositiveInfinity);
                
                string[] s_ratio = ratios.Split( new char[] { ';' } );

                // Only the first two fields are read, and float.Parse throws if either is not a
                // number.
                if (null != s_ratio && s_ratio.Length > 1)
                    return new Vector2(float.Parse(s_ratio[0]), float.Parse(s_ratio[1]) );
            }

            return new Vector2(float.PositiveInfinity, float.PositiveInfinity);
        }

        public static void clearPrefs()
        {
            // After these deletions LoadTouchMap returns the infinity pair for all four controls.
            PlayerPrefs.DeleteKey(DPad_MapSlot);
            PlayerPrefs.DeleteKey(BtnA_MapSlot);
            PlayerPrefs.DeleteKey(BtnB_MapSlot);
            PlayerPrefs.DeleteKey(BtnC_MapSlot);
        }
    }
}
