using Broker.BrokerTypes;

namespace ShoploClient.Config
{
    /// <summary>
    /// Shoplo settings page; the context is built from the values on the page, saved or not.
    /// </summary>
    public class ConnectionSettings : ConfigPage
    {
        public ConnectionSettings()
        {
            keys.AddRange(new[] { "ShoploOauthToken", "ShoploOauthTokenSecret", "ShoploConsumerKey", "ShoploConsumerSecret", "ShoploApiUrl" });
        }

        public Context GetBrokerContext()
        {
            return FromPage(() => new Context(storePlatform, true));
        }
    }
}
