namespace ShoploClient.ShoploRESTClient.Types
{
    /// <summary>
    /// Entry of the order status and payment method lists.
    /// </summary>
    public class NamedItem
    {
        public int id { get; set; }
        public string name { get; set; }
    }
}
