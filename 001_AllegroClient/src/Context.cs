/*
 * Holds the connection and behaviour settings for one marketplace account: credentials and OAuth
 * tokens, the production or sandbox choice, VAT and shipping tax defaults, order note handling and
 * offer defaults. The constructor first fills hard-coded defaults and, when fromSettings is true,
 * overwrites them from the broker Settings store, keeping a default for a few keys that come back
 * blank or non-positive. GetApiUrl and GetAuthUrl derive endpoints from api_url and serviceType.
 * With useTokenFile set, the constructor only records the file path, so the tokens stay null until
 * ReadTokensFromTokenFile runs; SaveTokensToTokenFile writes them back in the same two-line
 * layout.
 */
using SOLVONIX;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Settings = SOLVONIX_Broker.Settings;

namespace AllegroClient
{
    public class Context
    {
        public enum ProductIdField { ExternalId, EAN }
        public enum ServiceType { Production, Sandbox }
        public enum ProductsMode { Offers, Products_Offers }
        public enum OrderListNoteSources { MessageToSeller, SellerNote }
        public enum ShippingTaxMode { DefaultRate, FromMaxProductPosition, FromMinProductPosition, FromLastProductPosition }

        public string login { get; set; }
        public string access_token { get; set; }
        public string refresh_token { get; set; }
        public string client_id { get; set; }
        public string client_secret { get; set; }
        public string api_url { get; set; } // pusty = host produkcyjny lub sandbox wg serviceType

        public StorePlatform storePlatform { get; set; }
        public ServiceType serviceType { get; set; }
        public ProductIdField productIdField { get; set; }
        public bool useTokenFile { get; set; }
        public string tokenFile { get; set; }
        /// <summary>
        /// Seconds; the settings path replaces zero or negative values with 14400, which is four
        /// hours.
        /// </summary>
        public int tokenLifetimeSeconds { get; set; }
        public string shop_notes { get; set; } // szablon notatki dodawanej do zamówienia
        public bool show_all_orders { get; set; }
        public bool test_mode { get; set; }
        public decimal default_vat_rate { get; set; }
        public string default_offer_invoice_type { get; set; }
        public bool pickup_point_as_shipping_address { get; set; }
        public ProductsMode products_mode { get; set; }
        /// <summary>
        /// Null unless the settings enable AllegroOperationsLookup and give a positive
        /// AllegroOperationsTimeout; the plain constructor always leaves it null.
        /// </summary>
        public int? operations_timeout { get; set; }
        public int limit_quantity { get; set; }
        public OrderListNoteSources order_list_note_source { get; set; }
        public bool use_default_vat_rate { get; set; }
        public decimal default_shipping_vat_rate { get; set; }
        public ShippingTaxMode shipping_tax_mode { get; set; }

        public string OfferDefaults_FakturaVat { get; set; }
        public string OfferDefaults_PrzedmiotOferty { get; set; }
        public string OfferDefaults_Stan { get; set; }
        public string OfferDefaults_CennikDostawy { get; set; }
        public string OfferDefaults_CzasWysylki { get; set; }
        public string OfferDefaults_WarunkiZwrotow { get; set; }
        public string OfferDefaults_Reklamacje { get; set; }
        public string OfferDefaults_Gwarancje { get; set; }

        /// <summary>
        /// Token-to-label pairs for the shop_notes template; the dictionary is static, so every
        /// Context instance shares one mutable copy.
        /// </summary>
        public static Dictionary<string, string> available_shop_notes = new Dictionary<string, string>()
        {
            { "{buyer_email}", "Email kupującego" },
            { "{buyer_login}", "Login kupującego" },
            { "{item_id}", "ID zamówienia" },
            { "{message_to_seller}", "Wiadomość do sprzedawcy" },
            { "{payment_id}", "ID płatności" },
            { "{pickup_point}", "Punkt odbioru" },
            { "{seller_note}", "Notatka sprzedawcy" }
        };

        public Context(StorePlatform storePlatform, bool fromSettings = false)
        {
            // Only StorePlatform.Allegro is accepted, and any other value fails before a single
            // field is assigned.
            if (storePlatform != StorePlatform.Allegro)
                throw new System.ArgumentException($"Próba użycia platformy '{storePlatform:F}' z platformą 'Allegro'");

            this.storePlatform = storePlatform;
            this.serviceType = ServiceType.Production;
            // The default template is the key of the first pair the dictionary enumerates; with
            // fromSettings it is replaced by AllegroShopNotes even when that value is empty, since
            // no blank check guards it.
            this.shop_notes = available_shop_notes.First().Key;
            this.show_all_orders = false;

            this.productIdField = ProductIdField.ExternalId;

            this.default_vat_rate = 23;
            this.default_shipping_vat_rate = 23;
            this.default_offer_invoice_type = "VAT";

            this.limit_quantity = 0;

            this.products_mode = ProductsMode.Offers;

            operations_timeout = null;

            if (fromSettings)
            {
                login = Settings.GetString("AllegroLogin");
                client_id = Settings.GetString("AllegroClientId");
                client_secret = Settings.GetString("AllegroClientSecret");
                api_url = Settings.GetString("AllegroApiUrl");
                // A true AllegroSandbox moves both GetApiUrl and GetAuthUrl to the sandbox hosts,
                // but only while api_url is empty, because a set api_url takes precedence in both.
                serviceType = Settings.GetBool("AllegroSandbox") ? ServiceType.Sandbox : ServiceType.Production;
                useTokenFile = Settings.GetBool("AllegroUseTokenFile");
                tokenLifetimeSeconds = Settings.GetInt("AllegroTokenLifetimeSeconds");
                shop_notes = Settings.GetString("AllegroShopNotes");
                show_all_orders = Settings.GetBool("AllegroShowAllOrders");
                default_offer_invoice_type = Settings.GetString("AllegroDefaultOfferInvoiceType");
                // A blank invoice type falls back to "VAT", the same value the plain constructor
                // uses.
                if (string.IsNullOrEmpty(default_offer_invoice_type))
                    default_offer_invoice_type = "VAT";

                // Only an exact, case-sensitive "EAN" switches the field; any other prefix value
                // keeps ExternalId.
                if (Settings.GetPrefixValue("IdFieldShop") == "EAN")
                    productIdField = ProductIdField.EAN;

                if (tokenLifetimeSeconds <= 0)
                    tokenLifetimeSeconds = 14400;
                
                // Only one token source is read: with a token file just the path is loaded here,
                // and access_token and refresh_token stay null until ReadTokensFromTokenFile is
                // called.
                if (useTokenFile)
                    tokenFile = Settings.GetString("AllegroTokenFilePath");
                else
                {
                    access_token = Settings.GetString("AllegroAccessToken");
                    refresh_token = Settings.GetString("AllegroRefreshToken");
                }

                // The string check keeps the default 23 when the setting is blank, so GetDecimal
                // is only asked for a non-empty value.
                if (!string.IsNullOrEmpty(Settings.GetString("AllegroDefaultVatRate")))
                    default_vat_rate = Settings.GetDecimal("AllegroDefaultVatRate");

                use_default_vat_rate = Settings.GetBool("AllegroUseDefaultVatRate");
                // Same blank guard for the shipping rate, applied on its own, so one rate can come
                // from settings while the other stays at 23.
                if (!string.IsNullOrEmpty(Settings.GetString("AllegroDefaultShippingVatRate")))
                    default_shipping_vat_rate = Settings.GetDecimal("AllegroDefaultShippingVatRate");
                shipping_tax_mode = Settings.GetEnum("AllegroShippingTaxMode", ShippingTaxMode.DefaultRate);
                order_list_note_source = Settings.GetEnum("AllegroOrderListNoteSource", OrderListNoteSources.MessageToSeller);

                test_mode = Settings.GetBool("AllegroTestMode");

                pickup_point_as_shipping_address = Settings.GetBool("AllegroPickupPointAsShippingAddress");

                limit_quantity = Settings.GetInt("AllegroLimitQuantity");

                products_mode = Settings.GetEnum("AllegroProductsMode", ProductsMode.Offers);

                OfferDefaults_FakturaVat = Settings.GetPrefixValue("AllegroDefaults_FakturaVat");
                OfferDefaults_PrzedmiotOferty = Settings.GetPrefixValue("AllegroDefaults_PrzedmiotOferty");
                OfferDefaults_Stan = Settings.GetPrefixValue("AllegroDefaults_Stan");
                OfferDefaults_CennikDostawy = Settings.GetPrefixValue("AllegroDefaults_CennikDostawy");
                OfferDefaults_CzasWysylki = Settings.GetPrefixValue("AllegroDefaults_CzasWysylki");
                OfferDefaults_WarunkiZwrotow = Settings.GetPrefixValue("AllegroDefaults_WarunkiZwrotow");
                OfferDefaults_Reklamacje = Settings.GetPrefixValue("AllegroDefaults_Reklamacje");
                OfferDefaults_Gwarancje = Settings.GetPrefixValue("AllegroDefaults_Gwarancje");

                // The timeout is read only when the lookup flag is on, and zero or negative values
                // leave operations_timeout null.
                if (Settings.GetBool("AllegroOperationsLookup"))
                {
                    int ot = Settings.GetInt("AllegroOperationsTimeout");
                    if (ot > 0)
                        operations_timeout = ot;
                }
            }
        }

        /// <summary>
        /// Base address of the REST API: api_url when set, otherwise the production or sandbox host.
        /// </summary>
        public string GetApiUrl()
        {
            // Trailing slashes are trimmed, so appending a path that begins with a slash gives
            // exactly one separator.
            if (!string.IsNullOrEmpty(api_url))
                return api_url.TrimEnd('/');
            return serviceType == ServiceType.Sandbox ? "https://api.allegro.pl.allegrosandbox.pl" : "https://api.allegro.pl";
        }

        /// <summary>
        /// OAuth token address; with api_url set it is served under the same address.
        /// </summary>
        public string GetAuthUrl()
        {
            // A custom api_url also replaces the OAuth host, with the token path appended after
            // trimming trailing slashes.
            if (!string.IsNullOrEmpty(api_url))
                return api_url.TrimEnd('/') + "/auth/oauth/token";
            return serviceType == ServiceType.Sandbox ? "https://allegro.pl.allegrosandbox.pl/auth/oauth/token" : "https://allegro.pl/auth/oauth/token";
        }

        /// <summary>
        /// Overwrites tokenFile with access token, CRLF, refresh token and no trailing newline, the
        /// layout ReadTokensFromTokenFile expects. Any failure, such as a null tokenFile, is
        /// rethrown with a Polish prefix and the original as the inner exception.
        /// </summary>
        public void SaveTokensToTokenFile()
        {
            try
            {
                // A null token interpolates as an empty line, so reading it back yields an empty
                // string, not null.
                System.IO.File.WriteAllText(tokenFile, $"{access_token}\r\n{refresh_token}");
            }
            catch (Exception e)
            {
                throw new Exception("Błąd zapisu pliku z tokenami: " + e.Message, e);
            }
        }

        /// <summary>
        /// Needs tokenFile set and present; a missing path or file throws before anything is read,
        /// leaving both tokens unchanged.
        /// </summary>
        public void ReadTokensFromTokenFile()
        {
            if (string.IsNullOrEmpty(tokenFile))
                throw new ArgumentException("Nie wskazano pliku z tokenami (tokenFile)");
            if (!System.IO.File.Exists(tokenFile))
                throw new System.IO.FileNotFoundException($"Plik z tokenami: '{tokenFile}'");

            // ReadAllLines splits on CR, LF or CRLF, so "abc\r\ndef" gives rows "abc" and "def";
            // lines after the second are ignored, and a one-line file throws.
            var rows = System.IO.File.ReadAllLines(tokenFile);

            if (rows.Length < 2)
                throw new Exception("Plik z tokenami ma nieprawidłową strukturę");

            access_token = rows[0];
            refresh_token = rows[1];
        }
    }

}
