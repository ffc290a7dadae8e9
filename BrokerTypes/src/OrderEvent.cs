/*
 * Declares a class whose only member is a nested enum with no values.
 */
namespace Broker.BrokerTypes
{
    public class OrderEvent
    {
        public enum EventType
        {
        }
    }
}
