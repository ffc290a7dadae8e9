using Broker.BrokerTypes;

namespace Broker.Config
{
    /// <summary>
    /// Relay settings page; the context is built from the values on the page, saved or not.
    /// </summary>
    public class ConnectionSettings : ConfigPage
    {
        public ConnectionSettings()
        {
            keys.AddRange(new[] { "BrokerUrl", "BrokerSecret" });
        }

        public Context GetBrokerContext()
        {
            return new Context(storePlatform, true, Values);
        }
    }
}
