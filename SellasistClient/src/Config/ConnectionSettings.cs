using Broker.BrokerTypes;

namespace SellasistClient.Config
{
    /// <summary>
    /// Sellasist settings page; GetBrokerContext builds the context from the values on it.
    /// </summary>
    public class ConnectionSettings : ConfigPage
    {
        public ConnectionSettings()
        {
            keys.AddRange(new[] { "Sellasist_ShopUrl", "Sellasist_ApiKey", "IdFieldShop", "Sellasist_OrdersDateOffset",
                "Sellasist_ShippingTaxMode", "Sellasist_DatacellDescription", "Sellasist_DatacellDescriptionShort", "Sellasist_PdfFieldId" });
        }

        public Context GetBrokerContext()
        {
            return FromPage(() => new Context(storePlatform, true));
        }
    }
}
