using SOLVONIX_Broker;
using System.Collections.Generic;

namespace Broker.Config
{
    /// <summary>
    /// Where the relay connector sends its commands: the relay's address (BrokerUrl), the secret
    /// the relay checks (BrokerSecret) and the platform, which tells the relay platforms apart.
    /// </summary>
    public class Context
    {
        public StorePlatform storePlatform { get; set; }
        public string BrokerUrl { get; set; }
        public string BrokerSecret { get; set; }

        /// <summary>
        /// With fromSettings the address and secret are read from the settings; values, when given
        /// (a settings page's values, saved or not), are read in place of the stored ones.
        /// </summary>
        public Context(StorePlatform storePlatform, bool fromSettings, IDictionary<string, string> values)
        {
            this.storePlatform = storePlatform;
            if (fromSettings)
            {
                BrokerUrl = values != null && values.TryGetValue("BrokerUrl", out var url) ? url : Settings.GetString("BrokerUrl");
                BrokerSecret = values != null && values.TryGetValue("BrokerSecret", out var secret) ? secret : Settings.GetString("BrokerSecret");
            }
        }
    }
}
