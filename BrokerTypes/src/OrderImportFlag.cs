using Newtonsoft.Json;

namespace Broker.BrokerTypes
{
    /// <summary>
    /// Marks an order as imported; notes1 carries the document number. Sent as
    /// {id: order id, notes1: "..."}.
    /// </summary>
    public class OrderImportFlag
    {
        [JsonProperty("id")]
        public long order_id { get; set; }
        public string sub_id { get; set; }
        public string notes1 { get; set; }
    }
}
