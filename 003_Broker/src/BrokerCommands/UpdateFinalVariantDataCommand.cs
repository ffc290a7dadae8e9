/*
 * Relay command with no fields, so its data is an empty JSON object.
 */
namespace Broker.BrokerCommands
{
    public class UpdateFinalVariantDataCommand : Command
    {
    }
}
