/*
 * Relay command for the product list of store_id, optionally skipping variable main products.
 */
namespace Broker.BrokerCommands
{
    public class GetProductsListCommand : Command
    {
        public int store_id;
        public bool skip_variable_main_products;
    }
}
