/*
 * Compares the running assembly's version with the version published for the current platform and
 * returns that platform's store link when the app is older.
 */
using System;
using System.Reflection;
using Xamarin.Forms;

namespace SolnoRia.Models
{
    public class Updater
    {
        static Version VersaoApp()
        {
            return typeof(Updater).GetTypeInfo().Assembly.GetName().Version;
        }

        public static String CheckForUpdates(AppInfo info)
        {
            var versaoApp = VersaoApp();
            if (Device.OS == TargetPlatform.iOS)
            {
                // For example, app 1.2 against a published 1.3 gives a negative result, so the iOS
                // link is returned.
                if (versaoApp.CompareTo(info.VersaoIos) < 0)
                    return info.UrlIos;
            } else if (Device.OS == TargetPlatform.Android)
            {
                if (versaoApp.CompareTo(info.VersaoAndroid) < 0)
                    return info.UrlAndroid;
            }
            // An empty string means no update is needed or the platform is not handled.
            return "";
        }
    }
}
