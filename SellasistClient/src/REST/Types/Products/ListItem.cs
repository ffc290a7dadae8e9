using Newtonsoft.Json;
using System.Collections.Generic;

namespace SellasistClient.REST.Types.Products
{
    /// <summary>
    /// One entry of GET /products, with the identifying fields of its variants.
    /// </summary>
    public class ListItem
    {
        public long id { get; set; }
        [JsonProperty("title")]
        public string name { get; set; }
        public string symbol { get; set; }
        public string ean { get; set; }
        public string catalog_number { get; set; }
        public List<GetResult.Variant> variants { get; set; }
    }
}
