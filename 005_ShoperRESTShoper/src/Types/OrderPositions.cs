/*
 * Order position types. OrderPositions is itself one page of positions, and each position names
 * its order and product and gives quantity, price, discount percent and tax value, with text
 * options as name/value pairs.
 */
using System.Collections.Generic;

namespace ShoperREST.Shoper.Types
{
    public class OrderPositions : PagedList<OrderPositions.List>
    {
        public class List
        {
            public long order_id { get; set; }
            public long product_id { get; set; }
            public string code { get; set; }
            public string name { get; set; }
            public string option { get; set; }
            public IEnumerable<TextOption> text_options { get; set; }
            public decimal quantity { get; set; }
            public decimal price { get; set; }
            public decimal discount_perc { get; set; }
            public decimal tax_value { get; set; }
        }

        public class TextOption
        {
            public string name { get; set; }
            public string value { get; set; }
        }
    }
}
