using Broker.BrokerTypes;

namespace IAIHTTP.Config
{
    /// <summary>
    /// IAI settings page; the context is built from the values on the page, saved or not.
    /// </summary>
    public class ConnectionSettings : ConfigPage
    {
        public ConnectionSettings()
        {
            keys.AddRange(new[] { "IAI_ShopUrl", "IAI_UserName", "IAI_Password", "IAI_StockId", "IAI_OrderSourceFilter", "IAI_StockUpdateMode" });
        }

        public Context GetBrokerContext()
        {
            return FromPage(() => new Context(storePlatform, true));
        }
    }
}
