/*
 * Gathers stateless static helpers: time and number formatting, range mapping, mapping song tags
 * to search types, quote escaping for format strings, version string normalisation and shortening
 * an artist list for display. Only constants are kept; the version helper reads
 * CurrentBundleVersion and the song helper changes the Artist of the SongInfo it is given.
 */
using System;
using System.Linq;
using System.Text;

using UnityEngine;
using UnityEngine.Networking;

using static briraTix.Dalnodex.Enum.Search;
using briraTix.Dalnodex.Models;
using briraTix.Dalnodex.DataAccess;

namespace briraTix.Dalnodex.Utilities
{
    public static class Utilities
    {
        private const string Three = "Three";
        private const string Four = "Four";
        public const string DEFAULT_LANGUAGE = "hindi";

        public static string GetStoreLink()
        {
            return "https://play.google.com/store/apps/details?id=com.briraTixLabs.Dalnodex.Stage&hl=en";
        }

        public static string GetPlatform()
        {
            return "windows";//temp value; we are currently only focusing on window versions
        }

        public static string RemoveSpaces(this string text)
        {
            // Removes leading and trailing white space only; inner spaces stay, and a null string
            // throws because the extension call dereferences it.
            return text.TrimStart().TrimEnd();
        }

        public static string SplitTimeInHourAndMinute(int minutes)
        {
            int hours = 0;
            // Hours are taken out by repeated subtraction: for 125 the loop runs twice, leaving 5,
            // so the result is "2h 5min". An empty part still keeps the separating space, so 60
            // gives "1h " and 0 gives " ".
            while (minutes >= 60)
            {
                hours++;
                minutes -= 60;
            }

            var hourValue = hours > 0 ? hours + "h" : "";
            var minuteValue = minutes > 0 ? minutes + "min" : "";
            return hourValue + " " + minuteValue;
        }

        ///<summary>
        ///Convert a value of a range into a different range.
        ///Useful to animate ui element between two different ranges.
        ///</summary>
        ////<param name="value"> The value you want to convert.</param>
        ////<param name="minimumValue">Clamps value between a minimum range.</param>
        ////<param name="maximumValue"> Clamps value between a maximum range.</param>
        ////<param name="minimumScale">It defines the minimum range.</param>
        ////<param name="maximumScale"> It defines the maximum range.</param>
        ///<returns> Returns the proportional value in the new range.</returns>
        public static float GetRelativeValue(float value, float minimumValue, float maximumValue, float minimumScale, float maximumScale)
        {
            // Sorting each pair lets callers pass bounds in either order, but it also means a
            // reversed range never inverts the mapping.
            var minValue = Math.Min(minimumValue, maximumValue);
            var maxValue = Math.Max(minimumValue, maximumValue);
            var minScale = Math.Min(minimumScale, maximumScale);
            var maxScale = Math.Max(minimumScale, maximumScale);

            if (value > maxValue) value = maxValue;
            else if (value < minValue) value = minValue;

            var originalRange = Math.Abs(maxValue - minValue);
            var scaleRange = Math.Abs(maxScale - minScale);

            // Example: value 5 in 0..10 mapped to 0..100 gives (5 - 0) / 10 * 100 + 0 = 50. When
            // both value bounds are equal the range is 0, the clamped numerator is 0, and the
            // float division yields NaN.
            var result = ((value - minValue) / originalRange) * scaleRange + minScale;
            return result;
        }

        /// <summary>
        /// Only 2 through 8 have names; every other number, including 1, 0 and negatives, falls
        /// through to "One".
        /// </summary>
        public static string GetNumberName(int number)
        {
            if (number == 2)
                return "Two";
            if (number == 3)
                return Three;
            if (number == 4)
                return Four;
            if (number == 5)
                return "Five";
            if (number == 6)
                return "Six";
            if (number == 7)
                return "Seven";
            if (number == 8)
                return "Eight";
            return "One";
        }

        public static SearchTypes convertTagtoSearch(SongInfo.TagName p_tag)
        {
            // Tags without a case below keep this default and map to AllRequests.
            var n = SearchTypes.AllRequests;
            switch (p_tag)
            {
                case SongInfo.TagName.Jingle:
                    n = SearchTypes.Jingles;
                    break;
                case SongInfo.TagName.BGM:
                    n = SearchTypes.BGM;
                    break;
                case SongInfo.TagName.Album:
                    n = SearchTypes.Albums;
                    break;
                case SongInfo.TagName.Beginner:
                    n = SearchTypes.BeginnerSongs;
                    break;
                default:
                    break;
            }

            return n;
        }

        /// <summary>
        /// Each argument is turned into text, with null becoming empty, and every single quote is
        /// doubled before String.Format runs. For example, "it's" placed in '{0}' becomes 'it''s'.
        /// A malformed format string or an index beyond the arguments is logged and the method
        /// returns null.
        /// </summary>
        public static string SQLEscapeConstructor(string p_str, params object[] p_params)
        {
            string v_retVal = null;

            object[] v_objArray = new object[p_params.Length];
            string v_temp;

            int v_n = 0;
            foreach (object v_obj in p_params)
            {
                v_temp = (v_obj ?? string.Empty).ToString();
                v_objArray[v_n++] = v_temp.Replace("'", "''");
            }

            try{
                v_retVal = String.Format(p_str, v_objArray);
            }catch (FormatException e)
            {
                Debug.Log("Format exception: " + e);
            }

            return v_retVal;
        }

        public static string GetVersionNumber()
        {
            return CurrentBundleVersion.simpleVersion;
        }

        public static string GetSimplifiedVersionNumber(string version)
        {
            return ChangeToThreeNumberedVersion(version);
        }

        public static string ChangeToThreeNumberedVersion(string version)
        {
            string[] nums = version.Split('.');
            if(nums.Length > 3)
            {
                version = string.Join(".", nums, 0, 3);
            }
            else if (nums.Length < 3)
            {
                for (var x = 0; x < (3 - nums.Length); x++)
                {
                    version += ".0";
                }
            }

            return version;
        }

        /// <summary>
        /// Keeps comma-separated artist names while the joined text stays within 20 characters. A
        /// name that would pass the limit is replaced by its first word, and the loop stops at the
        /// first such word that also does not fit. The first name is always kept whatever its
        /// length, and a null Artist is left unchanged.
        /// </summary>
        public static SongInfo SplitSongName(SongInfo songinfo)
        {
            var sb = new StringBuilder();
            if (songinfo.Artist != null)
            {
                string[] names = songinfo.Artist.Split(',');
                String ret_str = names[0];
                for (int i = 1; i < names.Length; i++)
                {
                    sb.Clear();
                    sb.Append(ret_str + ", " + names[i]);
                    if (sb.Length <= 20)
                    {
                        ret_str = sb.ToString();
                    }
                    else
                    {
                        sb = new StringBuilder();
                        var testNames = names[i].Split(' ').ToList();
                        //sometimes there is an odd character at the start; add this as the remove step to not merge it with rest of name
                        if (string.IsNullOrEmpty(testNames[0]))
                            testNames.RemoveAt(0);
                        // A name that is a single word, once any leading empty entry is removed,
                        // is skipped entirely, and later names are still tried.
                        if (testNames.Count > 1)
                        {
                            sb.Append(ret_str + ", " + testNames[0]);
                            if (sb.Length > 20) { break; };
                            ret_str = sb.ToString();
                        }
                    }
                }
                songinfo.Artist = ret_str;
            }
            return songinfo;
        }
    }
}
