/*
 * Writes one browser emulation value under three Internet Explorer FEATURE_BROWSER_EMULATION
 * registry keys. The value name is the running application's domain friendly name.
 */
using System;
using Microsoft.Win32;

namespace Ebay.Config
{
    class WebBrowserHelper
    {
        // Define here wich application need which emulation version

        private static string[] FEATURE_BROWSER_EMULATION_KEYS =
        {
            "HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Internet Explorer\\Main\\FeatureControl\\FEATURE_BROWSER_EMULATION",
            "HKEY_CURRENT_USER\\SOFTWARE\\Microsoft\\Internet Explorer\\Main\\FeatureControl\\FEATURE_BROWSER_EMULATION",
            "HKEY_LOCAL_MACHINE\\SOFTWARE\\Wow6432Node\\Microsoft\\Internet Explorer\\MAIN\\FeatureControl\\FEATURE_BROWSER_EMULATION"
        };

        private static int FEATURE_BROWSER_EMULATION_VALUE = 11000;


        // Set the registry keys for WebBrowser control
        public static bool SetEmulationKeys()
        {
            bool ret = true;
            foreach (string k in FEATURE_BROWSER_EMULATION_KEYS)
            {
                try
                {
                    // Each key is tried on its own. A failed write, such as one without rights
                    // under HKEY_LOCAL_MACHINE, only clears the result and moves on to the next
                    // key.
                    Registry.SetValue(k, AppDomain.CurrentDomain.FriendlyName, FEATURE_BROWSER_EMULATION_VALUE);
                }
                catch
                {
                    ret = false;
                }
            }
            // True only when all three writes succeeded. It is false if any one failed, even
            // though the others stay written.
            return ret;
        }

    }
}
