using Broker.BrokerTypes;

namespace BaselinkerHTTP.Config
{
    /// <summary>
    /// Baselinker settings page; the context is built from the values on the page, saved or not.
    /// </summary>
    public class ConnectionSettings : ConfigPage
    {
        public ConnectionSettings()
        {
            keys.AddRange(new[] { "BaselinkerToken", "Baselinker_Inventory", "Baselinker_Warehouses", "Baselinker_PriceGroups", "Baselinker_Endpoint" });
        }

        public Context GetBrokerContext()
        {
            return FromPage(() => new Context(storePlatform, true));
        }
    }
}
