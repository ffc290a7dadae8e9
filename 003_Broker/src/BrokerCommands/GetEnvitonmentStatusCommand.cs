/*
 * Parameterless relay command; the relay receives its name exactly as spelled here.
 */
namespace Broker.BrokerCommands
{
    public class GetEnvitonmentStatusCommand : Command
    {
    }
}
