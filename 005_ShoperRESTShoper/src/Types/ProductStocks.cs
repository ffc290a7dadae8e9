using System.Collections.Generic;

namespace ShoperREST.Shoper.Types
{
    public class ProductStocks
    {
        public class List
        {
            public int stock_id { get; set; }
            public int product_id { get; set; }
            public string code { get; set; }
            public string ean { get; set; }
            /// <summary>
            /// Option id to option value id; empty for a main stock.
            /// </summary>
            public Dictionary<string, object> options { get; set; }
            public int active { get; set; }
            public decimal stock { get; set; }
            public decimal price { get; set; }
            /// <summary>
            /// 0 = the main price, 1 = own price, 2 = main price plus price, 3 = main price minus price.
            /// </summary>
            public int price_type { get; set; }
            public int extended { get; set; }
            public int package { get; set; }
        }

        public class ProductStocksList : PagedList<List> { }
    }
}
