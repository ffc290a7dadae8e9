/*
 * Carries the API version and the store's name and version.
 */
namespace Broker.BrokerTypes
{
    public class TestCommandResult
    {
        public string ApiVersion { get; set; }
        public string StoreName { get; set; }
        public string StoreVersion { get; set; }
    }
}
