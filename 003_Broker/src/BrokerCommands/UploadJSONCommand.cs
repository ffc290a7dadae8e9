/*
 * Relay command sending a json string and a method name, both as text.
 */
namespace Broker.BrokerCommands
{
    public class UploadJSONCommand : Command
    {
        public string json;
        public string method;
    }
}
