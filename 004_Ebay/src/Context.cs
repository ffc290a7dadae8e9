using System;
using SOLVONIX_Broker;

namespace Ebay
{
    /// <summary>
    /// eBay account (user name, password, user token in AppKey), site, and the order window in
    /// days (7 unless set). ServerUrl, when set, replaces the eBay API address, e.g. to reach a
    /// server on this machine.
    /// </summary>
    public class Context
    {
        public enum ServiceLocalization { PL, DE, US, UK, IT }

        public string UserName { get; set; }
        public string Password { get; set; }
        public string AppKey { get; set; }
        public ServiceLocalization Localization { get; set; }
        public int OrdersDaysOffset { get; set; }
        public bool SkipTaxes { get; set; }
        public string ServerUrl { get; set; }

        public Context(StorePlatform storePlatform, bool fromSettings = false)
        {
            if (storePlatform != StorePlatform.Ebay)
                throw new ArgumentException($"Próba użycia platformy '{storePlatform:F}' z platformą 'Ebay'");
            Localization = ServiceLocalization.PL;
            OrdersDaysOffset = 7;
            if (fromSettings)
            {
                UserName = Settings.GetString("Ebay_UserName");
                Password = Settings.GetString("Ebay_Password");
                AppKey = Settings.GetString("Ebay_AppKey");
                Localization = Settings.GetEnum("Ebay_Localization", ServiceLocalization.PL);
                if (Settings.GetInt("Ebay_OrdersDaysOffset") > 0)
                    OrdersDaysOffset = Settings.GetInt("Ebay_OrdersDaysOffset");
                SkipTaxes = Settings.GetBool("Ebay_SkipTaxes");
                ServerUrl = Settings.GetString("Ebay_ServerUrl");
            }
        }
    }
}
