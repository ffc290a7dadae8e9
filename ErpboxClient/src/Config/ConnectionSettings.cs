using Broker.BrokerTypes;

namespace ErpboxClient.Config
{
    /// <summary>
    /// Erpbox settings page; the Context is built from the values on the page, saved or not.
    /// </summary>
    public class ConnectionSettings : ConfigPage
    {
        public ConnectionSettings()
        {
            keys.AddRange(new[] {
                "ErpboxApiEndpoint", "ErpboxClientId", "ErpboxClientSecret", "ErpboxAuthCode",
                "ErpboxAccessToken", "ErpboxRefreshToken", "IdFieldShop",
            });
        }

        public Context GetBrokerContext()
        {
            return FromPage(() => new Context(storePlatform, true));
        }
    }
}
