namespace Broker.BrokerTypes
{
    /// <summary>
    /// One result line: id is the caller's product or order id; message holds the error, or
    /// data on success.
    /// </summary>
    public class CommandResult
    {
        public long id { get; set; }
        public bool success { get; set; }
        public string message { get; set; }
    }
}
