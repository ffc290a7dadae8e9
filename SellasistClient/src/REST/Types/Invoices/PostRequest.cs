namespace SellasistClient.REST.Types.Invoices
{
    /// <summary>
    /// A sales document sent with POST /documents; file is the PDF in base64.
    /// </summary>
    public class PostRequest
    {
        public long order_id { get; set; }
        public string number { get; set; }
        public string file { get; set; }
    }
}
