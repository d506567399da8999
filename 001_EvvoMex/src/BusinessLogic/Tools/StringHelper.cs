/*
 * Extension helpers that fold text to lower case under the French culture and split it into words.
 */
using System;
using System.Globalization;

namespace BusinessLogic.Tools
{
    public static class StringHelper
    {
        public static string RemoveAccentuation(this string text)
        {
            CultureInfo culture = new CultureInfo("fr");

            // Upper-cases then lower-cases with the "fr" culture; a null text throws.
            return text.ToUpper(culture).ToLower(culture);
        }

        public static string[] SplitWords(string text)
        {
            // Example: "Saint-Lô, Caen" gives "saint", "lô", "caen", with empty pieces dropped.
            return RemoveAccentuation(text).Split(new char[] { ' ', ',', '.', '_', '-', '\'' }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
