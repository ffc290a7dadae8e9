using Broker.BrokerTypes;

namespace MeldaRo.Config
{
    /// <summary>
    /// Telvatro settings page; GetBrokerContext builds the Context from the values on the page.
    /// </summary>
    public class ConnectionSettings : ConfigPage
    {
        public ConnectionSettings()
        {
            storePlatform = StorePlatform.Telvatro;
            keys.AddRange(new[] { "TelvatroServiceUrl", "TelvatroUsername", "TelvatroPassword" });
        }

        public Context GetBrokerContext()
        {
            return FromPage(() => new Context(storePlatform, true));
        }
    }
}
