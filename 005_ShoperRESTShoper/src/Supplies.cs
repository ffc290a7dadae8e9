using System;
using System.Collections.Generic;

namespace ShoperREST.Shoper
{
    /// <summary>
    /// The "Supplies" entry of a product's ExtendedProperties_Json: its deliveries with quantity
    /// and expiry date.
    /// </summary>
    public class Supplies
    {
        public IEnumerable<Supply> supplies { get; set; }

        public class Supply
        {
            public decimal quantity { get; set; }
            public DateTime expiration_date { get; set; }
        }
    }
}
