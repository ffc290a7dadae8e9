namespace Broker.BrokerTypes
{
    /// <summary>
    /// An order line. Price is after discount, OriginalPrice before it.
    /// </summary>
    public class OrderPosition
    {
        /// <summary>Names that connectors use for one kind of line share its value.</summary>
        public enum PositionType
        {
            Product,
            PRODUCT = Product,
            product = Product,
            goods = Product,
            NORMAL = Product,
            ORDER_POSITION = Product,

            Shipping,
            SHIPPING = Shipping,
            shipping = Shipping,
            delivery = Shipping,

            OTHER,
            other = OTHER,
            Cost = OTHER,
            ADDITIONAL_COST = OTHER,
            ADDITIONAL_COSTS_OR_DISCOUNT = OTHER,
            FEE = OTHER,
            DISCOUNT = OTHER,
            Packaging = OTHER,
        }

        public PositionType type { get; set; }
        public string name { get; set; }
        public string symbol { get; set; }
        public string notes { get; set; }
        public decimal quantity { get; set; }
        public Price Price { get; set; }
        public Price OriginalPrice { get; set; }
        public long? remote_id { get; set; }
        public long? remote_line_id { get; set; }
    }
}
