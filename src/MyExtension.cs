/*
 * Extension helpers for text, number formatting, enum parsing, showing and hiding components, and
 * loading an Image from a URL.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

    public static class MyExtension
    {
        #region For String Conversion
        /// <summary>
        /// Capitalises the first letter of each space-separated word and adds a space after each
        /// one, so "ab cd" gives "Ab Cd " and a double space stays double.
        /// </summary>
        public static string ToPascalCase(this string str)
        {
            string[] names = str.Split(' ');
            string name = string.Empty;
            foreach (string n in names)
            {
                if (n.Length == 0)
                {
                    name += " ";
                    continue;
                }
                name += n.ToCharArray()[0].ToString().ToUpper() + n.Substring(1) + " ";
            }
            return name;
        }

        public static string ConvertToCommaSeparatedValue(this double amount)
        {
            // With an en-US culture, 1234567.6 gives "1,234,568": groups of three, no decimals,
            // rounded.
            return amount.ToString("#,##0");
        }

        public static void Open(this MonoBehaviour component)
        {
            if (component.gameObject != null)
            {
                component.gameObject.SetActive(true);
            }
        }

        public static void Close(this MonoBehaviour component)
        {
            if (component.gameObject != null)
            {
                component.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Format Long Value
        /// </summary>
        public static string ConvertToCommaSeparatedValue(this long value)
        {
            return value.ToString("#,##0");
        }

        /// <summary>
        /// Parsing ignores case, so "msg" matches MSG; a name with no match makes Enum.Parse throw.
        /// </summary>
        public static T ToEnum<T>(this string value)
        {
            // To Pass value example MSG.ToEnum<MSG>();
            return (T)Enum.Parse(typeof(T), value, true);
        }
        /// <summary>
        /// To Load Image From URl
        /// </summary>
        public static void SetImageFromUrl(this Image img, string url)
        {
            Debug.LogError(string.Empty + url);
            // Logs the URL, then leaves the download into img to Utility.
            Utility.Instance.DownloadImage(url, img, true);
        }
    }
    #endregion
