namespace Broker.BrokerTypes
{
    /// <summary>A shop tax rate; rate is a percent (23, not 0.23).</summary>
    public class TaxRate
    {
        public int id { get; set; }
        public string label { get; set; }
        public decimal rate { get; set; }
    }
}
