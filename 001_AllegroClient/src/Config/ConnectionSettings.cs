using Broker.BrokerTypes;

namespace AllegroClient.Config
{
    /// <summary>
    /// Allegro settings page; the Context is built from the values on the page, saved or not.
    /// </summary>
    public class ConnectionSettings : ConfigPage
    {
        public ConnectionSettings()
        {
            keys.AddRange(new[] {
                "AllegroLogin", "AllegroSandbox", "AllegroApiUrl", "AllegroClientId", "AllegroClientSecret",
                "AllegroUseTokenFile", "AllegroTokenFilePath", "AllegroAccessToken", "AllegroRefreshToken",
                "AllegroTokenLifetimeSeconds", "AllegroShopNotes", "IdFieldShop",
            });
        }

        public Context GetBrokerContext()
        {
            return FromPage(() => new Context(storePlatform, true));
        }
    }
}
