namespace Broker.BrokerTypes
{
    /// <summary>Why an order could not be imported.</summary>
    public enum OrderImportError
    {
    }
}
