using Newtonsoft.Json;

namespace ShoploClient.ShoploRESTClient.Types
{
    public class GetVariantByIdResult
    {
        public Variant variant { get; set; }

        /// <summary>
        /// Product variant; prices are in hundredths. Shoplo keeps a variant's property values in
        /// property_name_1..3 and the property names on the product (variant_properties).
        /// </summary>
        public class Variant
        {
            /// <summary>
            /// Not sent while 0 (a new variant).
            /// </summary>
            [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
            public long id { get; set; }
            public long? product_id { get; set; }
            public string sku { get; set; }
            public string barcode { get; set; }
            public decimal? price { get; set; }
            public decimal? price_regular { get; set; }
            public decimal? weight { get; set; }
            public decimal? quantity { get; set; }
            public string tax { get; set; }
            public string thumbnail { get; set; }
            public string property_name_1 { get; set; }
            public string property_name_2 { get; set; }
            public string property_name_3 { get; set; }

            /// <summary>
            /// Names of the properties 1..3, sent as the product's variant_properties.
            /// </summary>
            [JsonIgnore]
            public string[] property_names = new string[3];

            public void SetPropetyNameByNumber(int number, string name)
            {
                property_names[number - 1] = name;
            }

            public void SetPropetyValueByNumber(int number, string value)
            {
                if (number == 1) property_name_1 = value;
                if (number == 2) property_name_2 = value;
                if (number == 3) property_name_3 = value;
            }

            /// <summary>
            /// The variant's value of property number 1..3 (null for any other number).
            /// </summary>
            public string GetPropetyNameByNumber(int number)
            {
                return number == 1 ? property_name_1 : number == 2 ? property_name_2 : number == 3 ? property_name_3 : null;
            }
        }
    }
}
