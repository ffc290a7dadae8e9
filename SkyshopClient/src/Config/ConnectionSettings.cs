using Broker.BrokerTypes;

namespace SkyshopClient.Config
{
    /// <summary>
    /// Skyshop settings page; the context is built from the values on the page, saved or not.
    /// </summary>
    public class ConnectionSettings : ConfigPage
    {
        public ConnectionSettings()
        {
            keys.AddRange(new[] { "SkyshopServiceUrl", "SkyshopApiKey", "SkyshopMaxOrderPages", "SkyshopMaxProductPages", "SkyshopRequestRate" });
        }

        public Context GetBrokerContext()
        {
            return FromPage(() => new Context(storePlatform, true));
        }
    }
}
