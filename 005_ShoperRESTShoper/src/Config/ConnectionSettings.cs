using Broker.BrokerTypes;

namespace ShoperREST.Config
{
    /// <summary>
    /// Shoper settings page; GetBrokerContext builds the Context from the values on the page.
    /// </summary>
    public class ConnectionSettings : ConfigPage
    {
        public ConnectionSettings()
        {
            storePlatform = StorePlatform.Shoper;
            keys.AddRange(new[] { "ShoperUrl", "ShoperUser", "ShoperPassword", "ShoperProductStatus_Inactive" });
        }

        public Context GetBrokerContext()
        {
            return FromPage(() => new Context(storePlatform, true));
        }
    }
}
