using System;

namespace Broker.BrokerTypes
{
    /// <summary>
    /// An order or product that could not be read; id is its numeric id.
    /// </summary>
    public class LineError
    {
        public long id { get; set; }
        public string error { get; set; }
        public Exception inner_exception { get; set; }
    }
}
