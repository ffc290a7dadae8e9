using Broker.BrokerTypes;

namespace FTPClient.Config
{
    /// <summary>
    /// FTP server settings page; the context is built from the values on the page, saved or not.
    /// </summary>
    public class ConnectionSettings : ConfigPage
    {
        public ConnectionSettings()
        {
            keys.AddRange(new[] { "FtpHost", "FtpPort", "FtpUser", "FtpPassword" });
        }

        public Context GetBrokerContext()
        {
            return FromPage(() => new Context(storePlatform, true));
        }
    }
}
