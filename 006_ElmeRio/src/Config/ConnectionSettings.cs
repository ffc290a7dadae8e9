using Broker.BrokerTypes;

namespace ElmeRio.Config
{
    /// <summary>
    /// Valrilix settings page; GetBrokerContext builds the Context from the values on the page.
    /// </summary>
    public class ConnectionSettings : ConfigPage
    {
        public ConnectionSettings()
        {
            storePlatform = StorePlatform.Valrilix;
            keys.AddRange(new[] { "ValrilixServiceUrl", "ValrilixApiKey" });
        }

        public Context GetBrokerContext()
        {
            return FromPage(() => new Context(storePlatform, true));
        }
    }
}
