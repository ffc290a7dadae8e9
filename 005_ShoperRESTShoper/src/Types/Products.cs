/*
 * Product reply types: a page of products, each with code, EAN, tax_id, category ids, variant
 * stock ids, per-locale translations and a main Stock.
 */
using System.Collections.Generic;

namespace ShoperREST.Shoper.Types
{
    public class Products
    {
        public class List : Translatable<Translation>
        {
            public int product_id { get; set; }
            public string code { get; set; }
            public string ean { get; set; }
            public Stock stock { get; set; }
            public IEnumerable<int> categories { get; set; }
            public int tax_id { get; set; }
            /// <summary>
            /// Stock ids of the product's variants.
            /// </summary>
            public IEnumerable<long> options { get; set; }
        }

        /// <summary>
        /// The product's main stock.
        /// </summary>
        public class Stock
        {
            /// <summary>
            /// stock_id and weight are nullable, so a null in the reply stays null rather than
            /// becoming 0.
            /// </summary>
            public int? stock_id { get; set; }
            public string code { get; set; }
            public int active { get; set; }
            public decimal? weight { get; set; }
            public decimal price { get; set; }
        }

        public class ProductList : PagedList<List> { }
    }
}
