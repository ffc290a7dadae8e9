// Top-level namespace named by older `using BrokerTypes;` lines; the shared types live in
// Broker.BrokerTypes and the global namespace.
namespace BrokerTypes
{
}
