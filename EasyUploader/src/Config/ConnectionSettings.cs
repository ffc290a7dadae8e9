using Broker.BrokerTypes;

namespace EasyUploader.Config
{
    /// <summary>
    /// EasyUploader database settings page; the context is built from the values on the page, saved or not.
    /// </summary>
    public class ConnectionSettings : ConfigPage
    {
        public ConnectionSettings()
        {
            keys.AddRange(new[] { "EU_Server", "EU_DB", "EU_Accounts" });
        }

        public Context GetBrokerContext()
        {
            return FromPage(() => new Context(storePlatform, true));
        }
    }
}
