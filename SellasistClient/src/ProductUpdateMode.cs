/*
 * Carries thirteen independent switches, one per product aspect such as name, price, stock or
 * images, and stores them without any checks or logic.
 */
namespace SellasistClient
{
    /// <summary>
    /// Which product fields an update sends; the constructor takes the flags in the order of
    /// BrokerProxy.UpdateProductsCommand.
    /// </summary>
    public class ProductUpdateMode
    {
        /// <summary>
        /// The fields are public and writable, so a flag can still be changed after construction.
        /// </summary>
        public bool update_name, update_desc, update_price, update_quantity, update_images,
            update_categories, update_weight, update_url, update_status, update_attributes,
            update_short_desc, update_ean, update_manufacturer;

        /// <summary>
        /// All thirteen parameters are positional bools, so two swapped arguments still compile;
        /// named arguments show the mapping at the call site.
        /// </summary>
        public ProductUpdateMode(bool update_name, bool update_desc, bool update_price,
            bool update_quantity, bool update_images, bool update_categories, bool update_weight,
            bool update_url, bool update_status, bool update_attributes, bool update_short_desc,
            bool update_ean, bool update_manufacturer)
        {
            this.update_name = update_name;
            this.update_desc = update_desc;
            this.update_price = update_price;
            this.update_quantity = update_quantity;
            this.update_images = update_images;
            this.update_categories = update_categories;
            this.update_weight = update_weight;
            this.update_url = update_url;
            this.update_status = update_status;
            this.update_attributes = update_attributes;
            this.update_short_desc = update_short_desc;
            this.update_ean = update_ean;
            this.update_manufacturer = update_manufacturer;
        }
    }
}
