/*
 * Holds the Erpbox connection settings: the constructor sets a token lifetime of 86400 seconds and
 * a shipping methods limit of 512, then, with fromSettings, reads the endpoint, credentials,
 * tokens and flags from Settings, where missing keys read as null or false.
 */
using System;
using Settings = SOLVONIX_Broker.Settings;

namespace ErpboxClient
{
    /// <summary>
    /// Connection settings for Erpbox, built from defaults or, with fromSettings, from stored
    /// settings.
    /// </summary>
    public class Context
    {
        public string api_endpoint { get; set; }
        public string shop_url { get; set; } // panel Erpbox, ten sam adres co API
        public string client_id { get; set; }
        public string client_secret { get; set; }
        public string auth_code { get; set; }
        public string access_token { get; set; }
        public string refresh_token { get; set; }
        public DateTime? access_token_expire_at { get; set; } // znany dopiero po odświeżeniu tokena
        public int token_lifetime_seconds { get; set; }
        public int shipping_methods_limit { get; set; }
        public bool send_doc_number { get; set; }
        public bool symbol_is_ean { get; set; } // symbol towaru to EAN zamiast SKU

        public Context(StorePlatform storePlatform, bool fromSettings = false)
        {
            token_lifetime_seconds = 86400;
            shipping_methods_limit = 512;

            if (fromSettings)
            {
                api_endpoint = Settings.GetString("ErpboxApiEndpoint");
                // shop_url copies the endpoint, so both stay null when ErpboxApiEndpoint is unset.
                shop_url = api_endpoint;
                client_id = Settings.GetString("ErpboxClientId");
                client_secret = Settings.GetString("ErpboxClientSecret");
                auth_code = Settings.GetString("ErpboxAuthCode");
                access_token = Settings.GetString("ErpboxAccessToken");
                refresh_token = Settings.GetString("ErpboxRefreshToken");
                // GetBool accepts "1" or "true" in any casing; anything else, including a missing
                // key, gives false.
                send_doc_number = Settings.GetBool("ErpboxSendDocNumber");
                // Only the text before the first space of IdFieldShop is compared, so "EAN - kod
                // kreskowy" sets symbol_is_ean; the comparison is case-sensitive.
                symbol_is_ean = Settings.GetPrefixValue("IdFieldShop") == "EAN";

                // Zero or negative values keep the defaults.
                if (Settings.GetInt("ErpboxTokenLifetimeSeconds") > 0)
                    token_lifetime_seconds = Settings.GetInt("ErpboxTokenLifetimeSeconds");
                // Text that fails to parse reads as 0 through GetInt, so it also keeps the default
                // of 512.
                if (Settings.GetInt("ErpboxShippingMethodsLimit") > 0)
                    shipping_methods_limit = Settings.GetInt("ErpboxShippingMethodsLimit");
            }
        }
    }
}
