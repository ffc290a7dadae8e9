/*
 * Relay command for payment methods; it has no fields, so data is an empty object.
 */
namespace Broker.BrokerCommands
{
    public class GetPaymentMethodsCommand : Command
    {
    }
}
