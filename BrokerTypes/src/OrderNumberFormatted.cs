namespace Broker.BrokerTypes
{
    /// <summary>
    /// Process-wide choice of which order id makes up the displayed order number.
    /// </summary>
    public static class OrderNumberFormatted
    {
        public enum Format { order_id, order_sub_id }

        public static Format format = Format.order_id;
    }
}
