/*
 * Relay command asking for the categories of the store store_id.
 */
namespace Broker.BrokerCommands
{
    public class GetCategoriesCommand : Command
    {
        public int store_id;
    }
}
