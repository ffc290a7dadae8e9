/*
 * Wraps the Allegro REST API for offers, checkout forms, invoices and OAuth token refresh. Each
 * public method builds a path and an anonymous body and hands them to Send. Send adds the bearer
 * token, loading it from the token file first when the Context uses one, and serializes the body
 * with jsonSettings. It turns HTTP errors into an Exception whose text GetErrorMessage builds from
 * the response body. List calls page by offset until a page is empty or the total is reached.
 * Offer changes answered with 202 are tracked in an OfferUpdateResult, which ReadOperationState
 * fills and GetProductOfferOperation refreshes.
 */
using AllegroClient.REST_Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace AllegroClient
{
    /// <summary>
    /// Client of the Allegro REST API. The address comes from the Context (production, sandbox or
    /// api_url); every call sends the access token held in the Context.
    /// </summary>
    public class AllegroRESTClient
    {
        /// <summary>
        /// Sent as Accept and as the default Content-Type of JSON bodies; RefreshToken overrides
        /// Accept with application/json for the OAuth endpoint.
        /// </summary>
        private const string MediaType = "application/vnd.allegro.public.v1+json";

        /// <summary>
        /// Ignoring nulls is what lets the anonymous bodies mean "not given" with null: such
        /// properties are left out of the JSON, so a PATCH from UpdateOffer touches only the fields
        /// that were passed.
        /// </summary>
        private static readonly JsonSerializerSettings jsonSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore,
            DateTimeZoneHandling = DateTimeZoneHandling.Utc,
        };

        /// <summary>
        /// Statusy realizacji zamówienia (fulfillment.status); API nie udostępnia ich listy.
        /// </summary>
        private static readonly Dictionary<string, string> order_statuses = new Dictionary<string, string>
        {
            { "NEW", "Nowe" },
            { "PROCESSING", "W realizacji" },
            { "READY_FOR_SHIPMENT", "Do wysłania" },
            { "READY_FOR_PICKUP", "Do odbioru" },
            { "SENT", "Wysłane" },
            { "PICKED_UP", "Odebrane" },
            { "CANCELLED", "Anulowane" },
            { "SUSPENDED", "Wstrzymane" },
            { "RETURNED", "Zwrócone" },
        };

        /// <summary>
        /// Shared by every call: Send reads the access token from it, and LoadTokens and
        /// RefreshToken write the tokens back into it.
        /// </summary>
        private Context context;

        /// <summary>
        /// Read through to the Context, so after RefreshToken these return the new tokens.
        /// </summary>
        public string token => context.access_token;
        public string refresh_token => context.refresh_token;

        public AllegroRESTClient(Context context)
        {
            this.context = context;
        }

        /// <summary>
        /// All seller offers, 1000 per request; with externalIds only offers whose external.id is
        /// one of them.
        /// </summary>
        public List<GetSaleOffersResult.Offer> GetSaleOffers(string[] externalIds = null)
        {
            // Offers collected so far; their count is also the offset of the next page.
            var offers = new List<GetSaleOffersResult.Offer>();
            while (true)
            {
                // Example with totalCount 2500: the offsets are 0, 1000 and 2000, and after the
                // third page the count is 2500, which ends the loop.
                var query = new Dictionary<string, object> { { "limit", 1000 }, { "offset", offers.Count } };
                if (externalIds != null)
                    query["external.id"] = externalIds;
                // The query string is built by ToQueryString from the dictionary, including the
                // external.id array when it is given.
                var page = Get<GetSaleOffersResult>("/sale/offers?" + query.ToQueryString());
                offers.AddRange(page.offers);
                // An empty page also ends the loop, so a totalCount larger than what the API
                // actually returns cannot keep it running.
                if (!page.offers.Any() || offers.Count >= page.totalCount)
                    return offers;
            }
        }

        public GetSaleOffersResult.Offer GetOffer(string offerId)
        {
            return Get<GetSaleOffersResult.Offer>("/sale/offers/" + offerId);
        }

        /// <summary>
        /// Creates an offer from the product and the offer defaults of the Context; returns its id.
        /// </summary>
        public string CreateOffer(Broker.BrokerTypes.Product product)
        {
            // Empty context defaults become null through IdOf and NullIfEmpty and are dropped from
            // the JSON. Stock is floored, so 3.7 gives 3 and a null quantity gives 0. A missing
            // price is sent as 0.00, and the VAT rate falls back to default_vat_rate. In test mode
            // the offer is created INACTIVE.
            var body = new
            {
                name = product.name,
                external = new { id = product.symbol },
                category = IdOf(context.OfferDefaults_PrzedmiotOferty),
                productSet = context.products_mode == Context.ProductsMode.Products_Offers
                    ? new[] { new { product = new { id = context.productIdField == Context.ProductIdField.EAN ? product.symbol : product.ean, idType = "GTIN" } } }
                    : null,
                parameters = string.IsNullOrEmpty(context.OfferDefaults_Stan) ? null : new[] { new { id = "11323", valuesIds = new[] { context.OfferDefaults_Stan } } },
                description = string.IsNullOrEmpty(product.description) ? null
                    : new { sections = new[] { new { items = new[] { new { type = "TEXT", content = product.description } } } } },
                images = product.image_urls,
                sellingMode = new { format = "BUY_NOW", price = Money(product.Price?.price_gross ?? 0) },
                taxSettings = TaxOf(product.Price?.vat_rate ?? context.default_vat_rate),
                stock = new { available = (int)Math.Floor(product.quantity ?? 0m), unit = "UNIT" },
                payments = new { invoice = string.IsNullOrEmpty(context.OfferDefaults_FakturaVat) ? context.default_offer_invoice_type : context.OfferDefaults_FakturaVat },
                delivery = new { shippingRates = IdOf(context.OfferDefaults_CennikDostawy), handlingTime = NullIfEmpty(context.OfferDefaults_CzasWysylki) },
                afterSalesServices = new
                {
                    returnPolicy = IdOf(context.OfferDefaults_WarunkiZwrotow),
                    impliedWarranty = IdOf(context.OfferDefaults_Reklamacje),
                    warranty = IdOf(context.OfferDefaults_Gwarancje),
                },
                publication = new { status = context.test_mode ? "INACTIVE" : "ACTIVE" },
            };
            // The reply is read as an Offer only to take its id.
            var created = JsonConvert.DeserializeObject<GetSaleOffersResult.Offer>(Send("POST", "/sale/product-offers", body), jsonSettings);
            return created.id.ToString();
        }

        /// <summary>
        /// Changes only the values given (null = no change). 200 means the change is applied;
        /// 202 means it runs on the Allegro side and is followed with GetProductOfferOperation.
        /// </summary>
        public OfferUpdateResult UpdateOffer(long offerId, int? quantity, decimal? priceGross, decimal? vatRate, string name, bool ensureInactive)
        {
            // Each null argument leaves its property out of the JSON, so that part of the offer is
            // not sent at all; ensureInactive false sends no publication change.
            var body = new
            {
                name,
                stock = quantity == null ? null : new { available = quantity.Value },
                sellingMode = priceGross == null ? null : new { price = Money(priceGross.Value) },
                taxSettings = vatRate == null ? null : TaxOf(vatRate.Value),
                publication = ensureInactive ? new { status = "INACTIVE" } : null,
            };
            // retry_after stays MinValue unless a 202 reply sets it; accepted is set from the
            // response by ReadOperationState.
            var result = new OfferUpdateResult { offer_id = offerId, retry_after = DateTime.MinValue };
            // The callback sees the status and headers before the body is read; error statuses
            // never reach it, because Send throws first.
            Send("PATCH", "/sale/product-offers/" + offerId, body, onResponse: r => ReadOperationState(result, r));
            return result;
        }

        /// <summary>
        /// Asks for the state of a pending offer change at its operation_url.
        /// </summary>
        public void GetProductOfferOperation(OfferUpdateResult r)
        {
            // operation_url comes from the Location header and may be a full address or a path, as
            // Send accepts both.
            Send("GET", r.operation_url, null, onResponse: response => ReadOperationState(r, response));
        }

        private static void ReadOperationState(OfferUpdateResult result, HttpWebResponse response)
        {
            // Any status other than 202 counts as accepted, for example 200 or the 303 of a
            // finished operation, and leaves operation_url and retry_after as they were.
            result.accepted = response.StatusCode != HttpStatusCode.Accepted;
            if (result.accepted)
                return;
            // Without a Location header the previous operation_url is kept for the next poll.
            if (!string.IsNullOrEmpty(response.Headers["Location"]))
                result.operation_url = response.Headers["Location"];
            int seconds;
            // Example: "Retry-After: 10" gives now plus 10 seconds; a missing or non-integer
            // header gives 5 seconds. The time is local.
            result.retry_after = DateTime.Now.AddSeconds(int.TryParse(response.Headers["Retry-After"], out seconds) ? seconds : 5);
        }

        public IEnumerable<string> GetProductOfferValidationErrors(string offerId)
        {
            // Read as a JObject because only validation.errors is needed.
            var offer = JObject.Parse(Send("GET", "/sale/product-offers/" + offerId, null));
            // Each error yields its userMessage, or message when that is absent; an offer without
            // errors gives an empty list.
            return offer.SelectTokens("validation.errors[*]")
                        .Select(e => (string)e["userMessage"] ?? (string)e["message"])
                        .ToList();
        }

        public void SetOfferExternalId(long offerId, string externalId)
        {
            // The body holds only external, so other fields of the offer are not sent.
            Send("PATCH", "/sale/product-offers/" + offerId, new { external = new { id = externalId } });
        }

        public string CreateOfferUrl(long offerId)
        {
            return GetSiteUrl() + "/oferta/" + offerId;
        }

        public string GetOfferUrl(long offerId)
        {
            // Returns the same address as CreateOfferUrl.
            return CreateOfferUrl(offerId);
        }

        public string GetOrderUrl(string checkoutFormId)
        {
            return GetSiteUrl() + "/moje-allegro/sprzedaz/zamowienia/" + checkoutFormId;
        }

        private string GetSiteUrl()
        {
            // Only the Sandbox service type gets the sandbox site; every other type uses the
            // production site.
            return context.serviceType == Context.ServiceType.Sandbox ? "https://allegro.pl.allegrosandbox.pl" : "https://allegro.pl";
        }

        /// <summary>
        /// Checkout forms, 100 per request, at most limit. Statuses that Allegro does not know
        /// (e.g. "(nowe)") are not sent as filters. Without show_all_orders only forms ready for
        /// processing (paid) are listed.
        /// </summary>
        public IEnumerable<GetOrderDetailsResult> GetOrdersList(List<string> statuses, int limit)
        {
            // Example with limit 250: pages of 100, 100 and 50 are asked for. A limit of 0 or less
            // returns an empty list without any request.
            var forms = new List<GetOrderDetailsResult>();
            // A null statuses list gives null here; statuses that are not keys of order_statuses
            // are dropped.
            var fulfillment = statuses?.Where(s => order_statuses.ContainsKey(s)).ToArray();
            while (forms.Count < limit)
            {
                var query = new Dictionary<string, object> { { "limit", Math.Min(100, limit - forms.Count) }, { "offset", forms.Count } };
                // Without show_all_orders only forms with status READY_FOR_PROCESSING are asked
                // for.
                if (!context.show_all_orders)
                    query["status"] = "READY_FOR_PROCESSING";
                // If every given status was dropped, no fulfillment filter is sent at all, so
                // forms of every fulfillment status come back.
                if (fulfillment != null && fulfillment.Any())
                    query["fulfillment.status"] = fulfillment;
                var page = Get<GetOrdersListResult>("/order/checkout-forms?" + query.ToQueryString());
                forms.AddRange(page.checkoutForms);
                // Stops on an empty page or once totalCount is reached, even if limit has not been
                // reached.
                if (!page.checkoutForms.Any() || forms.Count >= page.totalCount)
                    break;
            }
            return forms;
        }

        public GetOrderDetailsResult GetOrder(string checkoutFormId)
        {
            return Get<GetOrderDetailsResult>("/order/checkout-forms/" + checkoutFormId);
        }

        public IEnumerable<KeyValuePair<string, string>> GetOrderStatuses()
        {
            // Returns the static dictionary itself, as code/label pairs.
            return order_statuses;
        }

        public void SetOrderFulfillmentStatus(string checkoutFormId, string status)
        {
            // PUT with the body { status } sets the fulfillment status of the form.
            Send("PUT", $"/order/checkout-forms/{checkoutFormId}/fulfillment", new { status });
        }

        /// <summary>
        /// Registers the invoice of an order and returns its id; the file follows with UploadInvoice.
        /// </summary>
        public string CreateInvoice(string checkoutFormId, string fileName, string invoiceNumber)
        {
            // Only the file name and invoice number are sent here; the returned id is what
            // UploadInvoice needs for the file itself.
            var body = new { file = new { name = fileName }, invoiceNumber };
            var created = JObject.Parse(Send("POST", $"/order/checkout-forms/{checkoutFormId}/invoices", body));
            return (string)created["id"];
        }

        public void UploadInvoice(string checkoutFormId, string invoiceId, byte[] pdf)
        {
            // json is null, so the raw PDF bytes are sent as the body with content type
            // application/pdf.
            Send("PUT", $"/order/checkout-forms/{checkoutFormId}/invoices/{invoiceId}/file", null, pdf, "application/pdf");
        }

        /// <summary>
        /// Exchanges the refresh token for a new pair of tokens, kept in the Context.
        /// </summary>
        public void RefreshToken()
        {
            // In token-file mode this loads a refresh token from the file when the Context has
            // none yet.
            LoadTokens();
            // A full address, so Send does not prefix the API address; a null refresh token is
            // sent as an empty value.
            var url = context.GetAuthUrl() + "?grant_type=refresh_token&refresh_token=" + Uri.EscapeDataString(context.refresh_token ?? "");
            // HTTP Basic credentials from client_id:client_secret. Passing authorization also
            // keeps Send from adding the bearer header.
            var basic = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes($"{context.client_id}:{context.client_secret}"));
            var tokens = JObject.Parse(Send("POST", url, null, authorization: basic, accept: "application/json"));
            context.access_token = (string)tokens["access_token"];
            // Both tokens are replaced with the values from the reply.
            context.refresh_token = (string)tokens["refresh_token"];
        }

        /// <summary>
        /// Reads the expiry ("exp") from the access token, which is a JWT.
        /// </summary>
        public static DateTime GetTokenExpirationDate(string accessToken, Context.ServiceType st)
        {
            // Takes the middle (payload) segment of the JWT and turns base64url into base64 by
            // swapping '-' and '_'.
            var payload = accessToken.Split('.')[1].Replace('-', '+').Replace('_', '/');
            // Pads to a multiple of 4: a length of 10 gets 2 '=' (10 % 4 = 2, (4 - 2) % 4 = 2),
            // and a length of 12 gets none.
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
            // exp is in seconds since the Unix epoch.
            var exp = (long)JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(payload)))["exp"];
            return DateTimeOffset.FromUnixTimeSeconds(exp).LocalDateTime;
        }

        /// <summary>
        /// In token-file mode the tokens are read from the file before the first call.
        /// </summary>
        private void LoadTokens()
        {
            // Reads the file only while both tokens are null; once either is set, the file is not
            // read again.
            if (context.useTokenFile && context.access_token == null && context.refresh_token == null)
                context.ReadTokensFromTokenFile();
        }

        private T Get<T>(string path)
        {
            // Deserializes with the shared settings; dates are read as UTC.
            return JsonConvert.DeserializeObject<T>(Send("GET", path, null), jsonSettings);
        }

        /// <summary>
        /// Sends one request (path relative to the API address, or a full address) and returns the
        /// response body. An HTTP error is thrown as an Exception whose message holds the status
        /// and Allegro's error codes and whose InnerException is the WebException.
        /// </summary>
        private string Send(string method, string path, object json, byte[] data = null, string contentType = MediaType,
                            Action<HttpWebResponse> onResponse = null, string authorization = null, string accept = MediaType)
        {
            // Only calls without their own authorization use the Context token, loading it from
            // the file first if needed.
            if (authorization == null)
            {
                LoadTokens();
                authorization = "Bearer " + context.access_token;
            }
            // Full addresses (the operation URL and the OAuth URL) are used as they are; anything
            // else is appended to the API address.
            var request = (HttpWebRequest)WebRequest.Create(path.StartsWith("http") ? path : context.GetApiUrl() + path);
            request.Method = method;
            request.Accept = accept;
            // 303 of a finished offer operation is its answer; a followed redirect would lose the token
            request.AllowAutoRedirect = false;
            // Set directly in the header collection with whatever scheme the caller chose (Bearer
            // or Basic).
            request.Headers[HttpRequestHeader.Authorization] = authorization;
            // When both json and data are given, the serialized JSON replaces data.
            if (json != null)
                data = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(json, jsonSettings));
            if (data != null)
            {
                request.ContentType = contentType;
                using (var stream = request.GetRequestStream())
                    stream.Write(data, 0, data.Length);
            }
            else if (method != "GET")
                request.ContentLength = 0;

            try
            {
                using (var response = (HttpWebResponse)request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream()))
                {
                    // Runs before the body is read, while the response is still open.
                    onResponse?.Invoke(response);
                    return reader.ReadToEnd();
                }
            }
            catch (WebException e)
            {
                // The original WebException is kept as InnerException.
                throw new Exception(GetErrorMessage(e), e);
            }
        }

        /// <summary>
        /// "(400) ORDER-WITHOUT-INVOICE: message" from Allegro's {"errors":[{code, userMessage}]}
        /// or the OAuth {"error", "error_description"} body.
        /// </summary>
        private static string GetErrorMessage(WebException e)
        {
            // A failure with no HTTP response, such as a connection error, gives only the
            // WebException message.
            var response = e.Response as HttpWebResponse;
            if (response == null)
                return e.Message;
            string body;
            using (var reader = new StreamReader(response.GetResponseStream()))
                body = reader.ReadToEnd();
            // The numeric status, for example "(400)".
            var status = $"({(int)response.StatusCode})";
            try
            {
                var error = JObject.Parse(body);
                // Example: a 400 reply {"errors":[{"code":"A","userMessage":"m"}]} gives "(400) A:
                // m"; several errors are joined with "; ".
                if (error["errors"] is JArray errors)
                    return status + " " + string.Join("; ", errors.Select(x => $"{x["code"]}: {x["userMessage"] ?? x["message"]}"));
                // OAuth style: {"error":"e","error_description":"d"} gives "(status) e: d".
                if (error["error"] != null)
                    return $"{status} {error["error"]}: {error["error_description"]}";
            }
            catch (JsonException)
            {
            }
            // Used for bodies that are not JSON, or JSON of neither shape: the status, the
            // exception message and the raw body.
            return $"{status} {e.Message} {body}".Trim();
        }

        private static object Money(decimal amount)
        {
            // The invariant culture keeps a dot as the separator whatever the machine culture;
            // 12.5 is sent as "12.50" PLN.
            return new { amount = amount.ToString("0.00", CultureInfo.InvariantCulture), currency = "PLN" };
        }

        private static object TaxOf(decimal rate)
        {
            // Example: 23 gives rates [{ rate "23.00", countryCode "PL" }].
            return new { rates = new[] { new { rate = rate.ToString("0.00", CultureInfo.InvariantCulture), countryCode = "PL" } } };
        }

        private static object IdOf(string id)
        {
            // An empty id gives null, which jsonSettings leaves out of the body.
            return string.IsNullOrEmpty(id) ? null : new { id };
        }

        private static string NullIfEmpty(string s)
        {
            // Same as IdOf for plain values, so an empty handling time is not sent.
            return string.IsNullOrEmpty(s) ? null : s;
        }
    }
}
