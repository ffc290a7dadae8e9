namespace Codarius.Client.Types
{
    /// <summary>
    /// Prices per sales channel; only PL_WEB is used. Amounts come as integer cents.
    /// </summary>
    public class ChannelPricings
    {
        public ChannelPricing PL_WEB { get; set; }

        public class ChannelPricing
        {
            public long? price { get; set; }
            public decimal _price { get { return (price ?? 0) / 100m; } }
        }
    }
}
