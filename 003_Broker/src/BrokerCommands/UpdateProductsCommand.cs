/*
 * Relay command carrying products, extended properties and individual prices, with one flag per
 * product field to update and the target store ids.
 */
using Broker.BrokerTypes;
using System.Collections.Generic;

namespace Broker.BrokerCommands
{
    public class UpdateProductsCommand : Command
    {
        public List<Product> Products;
        public object ExtendedProperties;
        public List<IndividualPrice> IndividualPrices;
        /// <summary>
        /// Each update_ flag is sent under data as a JSON boolean with its own name.
        /// </summary>
        public bool update_name;
        public bool update_desc;
        public bool update_price;
        public bool update_quantity;
        public bool update_images;
        public bool update_categories;
        public bool update_weight;
        public bool update_url;
        public bool update_status;
        public bool update_attributes;
        public bool update_short_desc;
        public bool update_ean;
        public bool update_manufacturer;
        public List<int> store_ids;
    }
}
