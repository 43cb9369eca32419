using UnityEngine;
using System;

namespace OBTAVEL.ADS.TargetAd
{
    [Serializable]
    public sealed class FTPAppContent
    {
        public string image;
        public string title;

        /// <summary>
        /// Strips numeric HTML entities such as "&amp;#39;" completely rather than decoding them;
        /// from a "&amp;#" with no ';' after it the text is kept as it is.
        /// </summary>
        public static string UnencodeHtml(string str)
        {
            int i = str.IndexOf("&#");
            while (i > -1)
            {
                int length = (str.IndexOf(";", i) - i) + 1;
                if (length <= 0)
                    break;
                str = str.Remove(i, length);
                i = str.IndexOf("&#", i);
            }
            return str;
        }
    }
}
