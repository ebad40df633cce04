/*
 * Formats DateTime values with fixed patterns under the invariant culture, so separators and
 * digits do not follow the device locale. ParseFormatForSave joins zero-padded year, month, day,
 * hour, minute and second with underscores.
 */
using System;
using System.Globalization;
using UnityEngine;

public class TimeUtils
{
        public static string ParseDate(DateTime date)
        {
            return ParseFormat(date, "dd/MM/yyyy");
        }

        public static string ParseTime(DateTime date)
        {
            return ParseFormat(date, "HH:mm:ss");
        }

        public static string ParseFormat(DateTime date, string format)
        {
            return date.ToString(format, CultureInfo.InvariantCulture);
        }

        public static string ParseFormatForSave(DateTime date)
        {
            return ParseFormat(date, "yyyy_MM_dd_HH_mm_ss");
        }
}
