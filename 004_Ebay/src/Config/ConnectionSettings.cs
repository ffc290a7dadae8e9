using Broker.BrokerTypes;

namespace Ebay.Config
{
    /// <summary>
    /// eBay account settings page; the context is built from the values on the page, saved or not.
    /// </summary>
    public class ConnectionSettings : ConfigPage
    {
        public ConnectionSettings()
        {
            keys.AddRange(new[] { "Ebay_UserName", "Ebay_Password", "Ebay_AppKey", "Ebay_Localization" });
        }

        public Context GetBrokerContext()
        {
            return FromPage(() => new Context(storePlatform, true));
        }
    }
}
