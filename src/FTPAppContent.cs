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
        /// the text needs a ';' after each "&amp;#".
        /// </summary>
        public static string UnencodeHtml(string str)
        {
            int i = 0;
            i = str.IndexOf("&#", i);
            while (i > -1)
            {
                int num = (str.IndexOf(";", i) - i) + 1;
                str = str.Remove(i, num);
                i = str.IndexOf("&#", i);
            }
            return str;
        }
    }
}
