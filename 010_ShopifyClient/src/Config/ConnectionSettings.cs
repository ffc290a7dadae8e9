using Broker.BrokerTypes;

namespace Shopify.Config
{
    /// <summary>
    /// Shopify settings page; GetBrokerContext builds the Context from the values on the page.
    /// </summary>
    public class ConnectionSettings : ConfigPage
    {
        public ConnectionSettings()
        {
            storePlatform = StorePlatform.Shopify;
            keys.AddRange(new[] { "ShopifyShopUrl", "ShopifyApiKey", "ShopifyPassword" });
        }

        public Context GetBrokerContext()
        {
            return FromPage(() => new Context(storePlatform, true));
        }
    }
}
