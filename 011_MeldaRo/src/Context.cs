using System;
using System.Collections.Generic;
using System.Linq;
using MeldaRo.Types;
using SOLVONIX_Broker;

namespace MeldaRo
{
    /// <summary>
    /// Connection and behaviour settings of one Telvatro shop. The constructor sets the defaults;
    /// with from_settings the saved settings (keys Telvatro*) replace them.
    /// </summary>
    public class Context
    {
        /// <summary>Shop address, e.g. "https://sklep.pl"; null keeps the proxies' built-in urls.</summary>
        public string service_url;
        public string username;
        public string password;

        /// <summary>Minimum gap between two requests in milliseconds; 0 or less means no waiting.</summary>
        public int request_rate_per_milisecond = 100;
        /// <summary>Orders are read from midnight this many days back up to the end of today.</summary>
        public int max_date_offset = 14;

        /// <summary>The shop keeps gross prices (price_brutto is sent with the net price).</summary>
        public bool prices_brutto = true;
        public bool net_price_recalculation;
        public bool activity_by_stock;

        /// <summary>IndividualPrice marks used for the shop's wholesale prices A, B, C and the old price.</summary>
        public string price_wholesale_a;
        public string price_wholesale_b;
        public string price_wholesale_c;
        public string price_old;
        /// <summary>Currency names whose IndividualPrice (mark = currency name) goes to the shop's currency price list.</summary>
        public IEnumerable<string> currency_prices = new string[0];

        public bool Log_UpdateProductByCode;
        public bool discount_info_in_notes;
        public bool get_order_delivery_inpost;

        /// <summary>Null when the shop has no additional warehouses.</summary>
        public AdditionalWarehousesConfiguration additionalWarehousesConfiguration;

        public Context(StorePlatform storePlatform, bool from_settings = false)
        {
            if (storePlatform != StorePlatform.Telvatro)
                throw new ArgumentException(String.Format("Próba użycia platformy '{0:F}' z '{1:F}'", storePlatform, StorePlatform.Telvatro));

            if (from_settings)
            {
                service_url = Settings.GetString("TelvatroServiceUrl");
                username = Settings.GetString("TelvatroUsername");
                password = Settings.GetString("TelvatroPassword");
                price_wholesale_a = Settings.GetString("TelvatroWholesaleA");
                price_wholesale_b = Settings.GetString("TelvatroWholesaleB");
                price_wholesale_c = Settings.GetString("TelvatroWholesaleC");
                activity_by_stock = Settings.GetBool("TelvatroActivityByStock");
                currency_prices = (Settings.GetString("TelvatroCurrencyPrices") ?? "").Split(';').Select(n => n.Trim()).Where(n => n != "").ToList();
                if (Settings.Exists("TelvatroMaxDateOffset"))
                    max_date_offset = Settings.GetInt("TelvatroMaxDateOffset");
                net_price_recalculation = Settings.GetBool("TelvatroNetPriceRecalculation");
                get_order_delivery_inpost = Settings.GetBool("TelvatroGetOrderDeliveryInpost");
                Log_UpdateProductByCode = Settings.GetBool("TelvatroLog_UpdateProductByCode");
                discount_info_in_notes = Settings.GetBool("TelvatroDiscountInfoInNotes");
            }
        }
    }
}
