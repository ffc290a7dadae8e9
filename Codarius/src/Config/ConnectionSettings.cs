using Broker.BrokerTypes;

namespace Codarius.Config
{
    /// <summary>
    /// Codarius settings page; GetBrokerContext builds the context from the values on it.
    /// </summary>
    public class ConnectionSettings : ConfigPage
    {
        public ConnectionSettings()
        {
            keys.AddRange(new[] { "Codarius_ServiceUrl", "Codarius_Username", "Codarius_Password" });
        }

        public Context GetBrokerContext()
        {
            return FromPage(() => new Context(storePlatform, true));
        }
    }
}
