using System.Collections.Generic;
using System.Xml.Linq;

namespace Broker.BrokerTypes
{
    /// <summary>
    /// A product as exchanged with the host: local_id is the host id, id the platform id.
    /// ExtendedProperties holds the host XML (ExtendedPrices, Dimensions),
    /// ExtendedProperties_Json a JSON object.
    /// </summary>
    public class Product
    {
        public long? local_id { get; set; }
        public long? id { get; set; }
        public long? parent_id { get; set; }
        public bool is_variant { get; set; }
        public bool is_pack { get; set; }
        public string symbol { get; set; }
        public string ean { get; set; }
        public string model { get; set; }
        public string name { get; set; }
        public string description { get; set; }
        public string short_description { get; set; }
        public string manufacturer { get; set; }
        public string url { get; set; }
        public bool enabled { get; set; }
        public decimal? quantity { get; set; }
        public decimal? weight { get; set; }
        public Price Price { get; set; }
        public Price PromoPrice { get; set; }
        public List<int> categories { get; set; }
        public List<IdNamePair> attributes { get; set; }
        public List<IdNamePair> ProductAviability { get; set; }
        public List<string> image_urls { get; set; }
        public List<byte[]> images { get; set; }
        public XElement ExtendedProperties { get; set; }
        public string ExtendedProperties_Json { get; set; }
    }
}
