using System;

namespace Broker.BrokerTypes
{
    /// <summary>
    /// A net/gross price pair; vat_rate is a percent (23, not 0.23).
    /// </summary>
    public class Price
    {
        public decimal price_net { get; set; }
        public decimal price_gross { get; set; }
        public decimal vat_rate { get; set; }

        /// <summary>Sets the net price from the gross price and vat_rate, e.g. 12.30 at 23 gives 10.00.</summary>
        public void FromGrossToNet(int decimals)
        {
            price_net = Math.Round(price_gross / (1 + vat_rate / 100M), decimals, MidpointRounding.AwayFromZero);
        }

        /// <summary>Sets the gross price from the net price and vat_rate.</summary>
        public void FromNetToGross(int decimals = 2)
        {
            price_gross = Math.Round(price_net * (1 + vat_rate / 100M), decimals, MidpointRounding.AwayFromZero);
        }
    }
}
