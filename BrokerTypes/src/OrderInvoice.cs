namespace Broker.BrokerTypes
{
    /// <summary>An invoice to upload for an order, with its PDF.</summary>
    public class OrderInvoice
    {
        public long order_id { get; set; }
        public string sub_id { get; set; }
        public string local_invoice_number { get; set; }
        public byte[] pdfInvoce { get; set; }
    }
}
