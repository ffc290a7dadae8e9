/*
 * Holds the settings a ValrilixSOAPClient is built from: service address, API key, whether a
 * broker symbol is matched against SKU or EAN, and the page size for list queries.
 */
using Broker;
using Broker.BrokerTypes;
using ElmeRio.pl.valrilix;
using SOLVONIX_Broker;
using System;
using System.Text;
using System.Windows.Forms;

namespace ElmeRio
{
    public class Context
    {
        public enum ProductIdentification
        {
            SKU = 0,
            EAN
        }

        /// <summary>
        /// Used as PageSize in list queries, and a page shorter than this is read as the last one.
        /// </summary>
        public int max_page_size = 100;

        /// <summary>
        /// Only the valrilix platform is accepted. Without from_settings, service_url and api_key
        /// stay null and identification stays SKU.
        /// </summary>
        public Context(StorePlatform storePlatform, bool from_settings = false)
        {
            if (storePlatform != StorePlatform.valrilix)
                throw new ArgumentException(String.Format("Próba użycia plarformy '{0:F}' z '{1:F}'", storePlatform, StorePlatform.valrilix));

            product_identification = ProductIdentification.SKU;
            if (from_settings)
            {
                service_url = Settings.GetString("ValrilixServiceUrl");
                api_key = Settings.GetString("ValrilixApiKey");
                // Decides whether product symbols go to BaseSKU or BaseEAN in every later query.
                product_identification = Settings.GetEnum("IdFieldShop", ProductIdentification.SKU);
            }
        }

        public string service_url { get; set; }
        public string api_key { get; set; }
        public ProductIdentification product_identification { get; set; }
    }
}
