/*
 * Relay command for warehouses; it has no fields, so data is empty.
 */
namespace Broker.BrokerCommands
{
    public class GetWarehousesCommand : Command
    {
    }
}
