/*
 * Static settings shared across the app: two user-agent strings, the service URLs the models call,
 * and three lookup tables keyed by the same app names that give each companion app's launch URI,
 * setup URI and store page. The fields are plain static members, so every caller reads the same
 * values.
 */
using System;
using System.Collections.Generic;

namespace SolnoRia.Constants
{
    public class Constants
    {
        public static String DEFAULT_USER_AGENT = "Mozilla / 5.0(iPad; CPU OS 9_0 like Mac OS X) AppleWebKit/601.1.17 (KHTML, like Gecko) Version/8.0 Mobile/13A175 Safari/600.1.4";
        public static String ANDROID_USER_AGENT = "Mozilla/5.0 (Windows NT 6.1) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/41.0.2228.0 Safari/537.36";
        /// <summary>
        /// HomeModel.SetAppObject sends the web view to this address when the page has no Angular
        /// scope to receive the app object.
        /// </summary>
        public static String URL_HOME = "https://portal.example/portal/#!/home";
        /// <summary>
        /// LoginModel.Autentica binds its NTLM credential to this exact URI, and
        /// HomeModel.VerificaConexaoBC requests it again with the stored credential to test the
        /// connection.
        /// </summary>
        public static String URL_AUTENTICA_BCNET = "https://portal.example/api/info";
        public static String URL_ACESSO_ACOMPANHAR = "https://portal.example/api/acesso/acompanhar";
        public static String URL_CONEXAO_VPN = "https://gateway.example";
        public static String URL_CONEXAO_WIFI_BC = "https://portal.example/check";
        public static String URL_CERT_BCNET = "https://certs.example/htms/certificados/ac.crt";
        /// <summary>
        /// All three tables use the keys WEBEX, JABBER and CAPSULE. Reading one with any other key
        /// through the indexer throws KeyNotFoundException, while TryGetValue returns false.
        /// </summary>
        public static Dictionary<String, String> URI_OPEN_APP = new Dictionary<string, string>
        {
            {"WEBEX", "wbx://instant" },
            {"JABBER", "im://" },
            {"CAPSULE", "cpvpn://?connect&siteName=vpn.example" }
        };
        /// <summary>
        /// Only CAPSULE has a setup URI; the other two keys map to empty strings, so callers need
        /// to handle an empty value.
        /// </summary>
        public static Dictionary<String, String> URI_CONFIG_APP = new Dictionary<string, string>
        {
            {"WEBEX", "" },
            {"JABBER", "" },
            {"CAPSULE", "cpvpn:///?V1&name=vpn.example&host=vpn.example&fingerprint=FINGERPRINT_PLACEHOLDER&auth=Certificate&remoteActions=yes" }
        };
        public static Dictionary<String, String> URL_INSTALL_APP_ANDROID = new Dictionary<string, string>
        {
            {"WEBEX", "https://play.google.com/store/apps/details?id=com.cisco.webex.meetings" },
            {"JABBER", "https://play.google.com/store/apps/details?id=com.cisco.im" },
            {"CAPSULE", "https://play.google.com/store/apps/details?id=com.checkpoint.VPN" }
        };
        public static Dictionary<String, String> URL_INSTALL_APP_IOS = new Dictionary<string, string>
        {
            {"WEBEX", "https://itunes.apple.com/br/app/cisco-webex-meetings/id298844386" },
            {"JABBER", "https://itunes.apple.com/br/app/cisco-jabber/id467192391" },
            {"CAPSULE", "https://itunes.apple.com/br/app/capsule-connect-by-check-point/id506669652" }
        };
    }
}
