/*
 * Holds the Android and iOS version and installer URL, set through the setters or read from a JSON
 * document.
 */
using System;
using Newtonsoft.Json.Linq;

namespace SolnoRia.Models
{
    public class AppInfo
    {
        public Version VersaoAndroid { get; set; }
        public Version VersaoIos { get; set; }
        public string UrlAndroid { get; set; }
        public string UrlIos { get; set; }

        public AppInfo() { }

        /// <summary>
        /// Every path it reads must exist and hold text that Version accepts, such as "1.2.0";
        /// otherwise parsing throws.
        /// </summary>
        public AppInfo(string json)
        {
            var o = JObject.Parse(json);
            VersaoAndroid = new Version(o.SelectToken("app.android.versao").ToString());
            VersaoIos = new Version(o.SelectToken("app.ios.versao").ToString());
            UrlAndroid = o.SelectToken("app.android.instalador").ToString();
            UrlIos = o.SelectToken("app.ios.instalador").ToString();

        }
    }
}
