/*
 * Holds the Skyshop connection values that the client reads on every call. The constructor accepts
 * only StorePlatform.Skyshop and sets defaults. When fromSettings is true it overwrites them from
 * saved settings; otherwise service_url and api_key stay null and must be set before any request.
 */
using SOLVONIX_Broker;
using System;

namespace SkyshopClient
{
    /// <summary>
    /// Skyshop WebAPI settings: service address and API key, paging caps and the request rate the
    /// API allows (one call per second by default).
    /// </summary>
    public class Context
    {
        public enum ProductIdentification
        {
            SKU = 0,
            EAN
        }

        public string service_url { get; set; }
        public string api_key { get; set; }
        public int max_order_pages { get; set; }
        public int max_product_pages { get; set; }
        /// <summary>
        /// Requests per second.
        /// </summary>
        public int request_rate { get; set; }
        public ProductIdentification product_identification { get; set; }
        public StorePlatform storePlatform { get; set; }

        public Context(StorePlatform storePlatform, bool fromSettings = false)
        {
            // Any other platform throws ArgumentException before any field is set.
            if (storePlatform != StorePlatform.Skyshop)
                throw new ArgumentException(String.Format("Próba użycia platformy '{0:F}' z platformą '{1:F}'", storePlatform, StorePlatform.Skyshop));
            this.storePlatform = storePlatform;
            max_order_pages = 10;
            max_product_pages = 100;
            request_rate = 1;
            product_identification = ProductIdentification.SKU;
            if (fromSettings)
            {
                service_url = Settings.GetString("SkyshopServiceUrl");
                api_key = Settings.GetString("SkyshopApiKey");
                // A setting of 0 or less keeps the default, so SkyshopRequestRate 0 leaves
                // request_rate at 1.
                if (Settings.GetInt("SkyshopMaxOrderPages") > 0) max_order_pages = Settings.GetInt("SkyshopMaxOrderPages");
                if (Settings.GetInt("SkyshopMaxProductPages") > 0) max_product_pages = Settings.GetInt("SkyshopMaxProductPages");
                if (Settings.GetInt("SkyshopRequestRate") > 0) request_rate = Settings.GetInt("SkyshopRequestRate");
                // The product key comes from the shared IdFieldShop setting, with SKU passed as
                // the fallback.
                product_identification = Settings.GetEnum("IdFieldShop", ProductIdentification.SKU);
            }
        }
    }
}
