/*
 * Wraps a shop's SOAP backend so that broker products, options and orders can be read and written
 * there. Each client property builds its SOAP client on first use and points its Url at
 * context.service_url through MakeServiceUrl. Every remote call first goes through
 * RequestThrottling, which spaces calls using a static timestamp shared by all instances. The
 * session hash and the producer, currency, tax and order-status lists are fetched on first read
 * and kept per instance, while option lists and last-written parent prices sit in static
 * dictionaries shared across instances. CreateProduct and UpdateProduct map prices, promotions,
 * wholesale prices, dimensions, stock and categories onto one request, then make follow-up image,
 * warehouse and category calls; UpdateOption also copies the lowest option price onto the parent
 * product.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Text.RegularExpressions;
using Broker.BrokerTypes;
using System.Xml.Linq;
using System.IO;
using MeldaRo.Types;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Threading;
using System.Drawing.Imaging;

namespace MeldaRo.MeldaRo
{
    /// <summary>
    /// One instance serves one Context for its whole life. Clients, the session and the
    /// per-instance lists are created lazily and kept, and Dispose has an empty body, so nothing is
    /// released when the instance is disposed.
    /// </summary>
    public class MeldaRo : IDisposable
    {
        /// <summary>
        /// Each member name becomes a path segment of a service URL in MakeServiceUrl. The double
        /// underscore in payment__type is turned into a hyphen there, because a hyphen cannot
        /// appear in an identifier.
        /// </summary>
        private enum ServiceEndpoint
        {
            webapi, product, order, user, producer, category, payment__type, currency, aaWarehouses
        }

        /// <summary>
        /// Supplies the credentials, base URL, throttle interval, price-mode flags, wholesale and
        /// currency price marks, and the extra-warehouse settings read throughout the class.
        /// </summary>
        Context context;

        /// <summary>
        /// Backing fields for the lazily built clients. Each stays null until its property below is
        /// first read, and from then on it is reused for every call.
        /// </summary>
        stWebApiBackend.StWebApiSoapServer _stWebApiBackend = null;
        stProduct.StWebApiSoapServer _stProduct = null;
        stOrder.StWebApiSoapServer _stOrder = null;
        stUser.StWebApiSoapServer _stUser = null;
        stProducer.StWebApiSoapServer _stProducer = null;
        stCategory.StWebApiSoapServer _stCategory = null;
        stPaymentType.StWebApiSoapServer _stPayment = null;
        stCurrency.StWebApiSoapServer _stCurrency = null;
        pl.rendanor.karo.StWebApiSoapServer _stWarehouses = null;

        /// <summary>
        /// Creates the client once and keeps it. When service_url is not set, MakeServiceUrl
        /// returns null, so the ?? keeps the Url the generated client already carries. The other
        /// client properties follow the same pattern.
        /// </summary>
        private stWebApiBackend.StWebApiSoapServer stWebApiBackend { get {
                if (_stWebApiBackend == null)
                {
                    _stWebApiBackend = new stWebApiBackend.StWebApiSoapServer();
                    _stWebApiBackend.Url = MakeServiceUrl(ServiceEndpoint.webapi) ?? _stWebApiBackend.Url;
                }
                return _stWebApiBackend;
            }
        }
        private stProduct.StWebApiSoapServer stProduct
        {
            get
            {
                if (_stProduct == null)
                {
                    _stProduct = new stProduct.StWebApiSoapServer();
                    _stProduct.Url = MakeServiceUrl(ServiceEndpoint.product) ?? _stProduct.Url;
                }
                return _stProduct;
            }
        }
        private stOrder.StWebApiSoapServer stOrder
        {
            get
            {
                if (_stOrder == null)
                {
                    _stOrder = new stOrder.StWebApiSoapServer();
                    _stOrder.Url = MakeServiceUrl(ServiceEndpoint.order) ?? _stOrder.Url;
                }
                return _stOrder;
            }
        }
        private stUser.StWebApiSoapServer stUser
        {
            get
            {
                if (_stUser == null)
                {
                    _stUser = new stUser.StWebApiSoapServer();
                    _stUser.Url = MakeServiceUrl(ServiceEndpoint.user) ?? _stUser.Url;
                }
                return _stUser;
            }
        }
        private stProducer.StWebApiSoapServer stProducer
        {
            get
            {
                if (_stProducer == null)
                {
                    _stProducer = new stProducer.StWebApiSoapServer();
                    _stProducer.Url = MakeServiceUrl(ServiceEndpoint.producer) ?? _stProducer.Url;
                }
                return _stProducer;
            }
        }
        private stCategory.StWebApiSoapServer stCategory
        {
            get
            {
                if (_stCategory == null)
                {
                    _stCategory = new stCategory.StWebApiSoapServer();
                    _stCategory.Url = MakeServiceUrl(ServiceEndpoint.category) ?? _stCategory.Url;
                }
                return _stCategory;
            }
        }
        private stPaymentType.StWebApiSoapServer stPayment
        {
            get
            {
                if (_stPayment == null)
                {
                    _stPayment = new stPaymentType.StWebApiSoapServer();
                    _stPayment.Url = MakeServiceUrl(ServiceEndpoint.payment__type) ?? _stPayment.Url;
                }
                return _stPayment;
            }
        }
        private stCurrency.StWebApiSoapServer stCurrency
        {
            get
            {
                if (_stCurrency == null)
                {
                    _stCurrency = new stCurrency.StWebApiSoapServer();
                    _stCurrency.Url = MakeServiceUrl(ServiceEndpoint.currency) ?? _stCurrency.Url;
                }
                return _stCurrency;
            }
        }

        /// <summary>
        /// Beyond the common pattern, this client gets Basic credentials for its own URL when a
        /// login is configured. PreAuthenticate makes the client send the Authorization header with
        /// the first request instead of waiting for a challenge.
        /// </summary>
        private pl.rendanor.karo.StWebApiSoapServer stWarehouses
        {
            get
            {
                if (_stWarehouses == null)
                {
                    _stWarehouses = new pl.rendanor.karo.StWebApiSoapServer();
                    _stWarehouses.Url = MakeServiceUrl(ServiceEndpoint.aaWarehouses) ?? _stWarehouses.Url;
                    if (!string.IsNullOrEmpty(context.additionalWarehousesConfiguration?.basic_auth_login))
                    {
                        _stWarehouses.Credentials = new NetworkCredential
                        {
                            UserName = context.additionalWarehousesConfiguration.basic_auth_login,
                            Password = context.additionalWarehousesConfiguration?.basic_auth_password
                        }.GetCredential(new Uri(_stWarehouses.Url), "Basic");
                        _stWarehouses.PreAuthenticate = true;
                    }
                }
                return _stWarehouses;
            }
        }

        /// <summary>
        /// Shop producers keyed by lowercased name, mapped to id. GetShopProducers fills it on
        /// first read, and MapProducerId adds every producer it creates, so later lookups in this
        /// instance find them.
        /// </summary>
        Dictionary<string, int> _producers;

        private Dictionary<string, int> producers
        {
            get
            {
                if (_producers == null)
                {
                    _producers = GetShopProducers();
                }
                return _producers;
            }
        }

        /// <summary>
        /// Shop currencies keyed by lowercased name, mapped to id, loaded once by GetCurrencies.
        /// UpdateProduct uses it to check configured currency codes and resolve their ids.
        /// </summary>
        Dictionary<string, int> _currencies;
        private Dictionary<string, int> currencies { 
            get
            {
                if (_currencies == null)
                {
                    _currencies = GetCurrencies();
                }
                return _currencies;
            }
        }

        /// <summary>
        /// The session hash is obtained on first read by logging in, and every later request in
        /// this instance reuses it. Nothing in this class renews it.
        /// </summary>
        string _session;
        private string session {
            get {
                if (_session == null)
                {
                    _session = OpenSession();
                }
                return _session;
            }
        }


        /// <summary>
        /// Only stores the context. No login or network call happens until a client, the session or
        /// a cached list is first needed.
        /// </summary>
        public MeldaRo(Context context)
        {
            this.context = context;
        }

        /// <summary>
        /// Logs in with the context username and password and returns the hash used as
        /// _session_hash in all other requests. TestOpenSession calls it and discards the hash, so
        /// that method only shows whether login succeeds or throws.
        /// </summary>
        private string OpenSession()
        {
            RequestThrottling();
            stWebApiBackend.doLoginResponse r = this.stWebApiBackend.doLogin(new stWebApiBackend.doLogin()
            {
                username = context.username,
                password = context.password
            });
            return r.hash;
        }

        /// <summary>
        /// Static, so the gap enforced by RequestThrottling applies across every instance in the
        /// process, not per connection.
        /// </summary>
        static DateTime last_request = DateTime.MinValue;

        /// <summary>
        /// Option lists per parent product id, shared across instances. UpdateOption fills an entry
        /// on first use and edits cached option prices in place. GetProductOrOptions merges newly
        /// seen options into existing entries. ClearCache does not reset it.
        /// </summary>
        static Dictionary<long, stProduct.GetProductOptionsListResponse[]> GetProductOptionsListCache = new Dictionary<long, stProduct.GetProductOptionsListResponse[]>();

        /// <summary>
        /// Last parent price that UpdateOption wrote for each parent id, always as a gross value.
        /// It lets repeat updates skip an identical parent UpdateProduct call, and ClearCache
        /// empties it.
        /// </summary>
        static Dictionary<long, decimal> ParentProductPricesCache = new Dictionary<long, decimal>();

        /// <summary>
        /// Gives null when no base URL is configured, so the clients keep their defaults. Otherwise
        /// trailing slashes are trimmed and the enum name is inserted. For example, payment__type
        /// yields the base followed by "/backend.php/payment-type/soap", because ToString("F")
        /// returns the member name.
        /// </summary>
        private string MakeServiceUrl(ServiceEndpoint endpoint)
        {
            if (context.service_url == null) return null;
            return context.service_url.TrimEnd('/') + "/backend.php/" + endpoint.ToString("F").Replace("__", "-") + "/soap";
        }

        /// <summary>
        /// Pages through payment types 100 at a time. A full page moves the offset to limit*(i+1),
        /// so the offsets go 0, 100, 200. The first short page ends the loop, and the cap of 100
        /// pages bounds it at 10,000 rows. When the total is an exact multiple of 100, one extra
        /// request that returns an empty page is made.
        /// </summary>
        public IEnumerable<stPaymentType.GetPaymentTypeListResponse> GetPaymentTypes()
        {
            var ret = new List<stPaymentType.GetPaymentTypeListResponse>();
            int limit = 100;
            int offset = 0;
            int max_cycles = 100;
            for (int i = 0; i < max_cycles; i++)
            {
                RequestThrottling();
                var response = stPayment.GetPaymentTypeList(new stPaymentType.GetPaymentTypeList()
                {
                    _session_hash = session,
                    _limit = limit.ToString(),
                    _offset = offset.ToString()
                });
                ret.AddRange(response);
                if (response.Count() >= limit)
                {
                    offset = limit * (i + 1);
                    continue;
                }
                break;
            }
            return ret;
        }

        /// <summary>
        /// Uses the same paging as GetPaymentTypes but with pages of 1000, so at most 100 requests
        /// and 100,000 products are read.
        /// </summary>
        public IEnumerable<stProduct.GetProductListResponse> GetProductList()
        {
            List<stProduct.GetProductListResponse> products = new List<stProduct.GetProductListResponse>();
            int limit = 1000;
            int offset = 0;
            int max_cycles = 100;
            for (int i = 0; i < max_cycles; i++)
            {
                RequestThrottling();
                var response = this.stProduct.GetProductList(new stProduct.GetProductList()
                {
                    _session_hash = session,
                    _offset = offset.ToString(),
                    _limit = limit.ToString()
                });
                products.AddRange(response);
                if (response.Count() >= limit)
                {
                    offset = limit * (i + 1);
                    continue;
                }
                break;
            }
            return products;
        }

        /// <summary>
        /// jeżeli podano parent_product_id to wyszukiwanie jest ograniczone do tego produktu
        /// </summary>
        /// <param name="code"></param>
        /// <param name="parent_product_id"></param>
        /// <returns></returns>
        public IEnumerable<stProduct.GetProductOptionsListResponse> GetProductOptionsList(string code, long? parent_product_id)
        {
            // Here the loop counter starts at 1, so offset = limit*i moves to 1000 after the first
            // full page. That is equivalent to the other loops, but allows at most 99 pages. A
            // null parent id sends no product_id, so only the code filters the results.
            List<stProduct.GetProductOptionsListResponse> options = new List<stProduct.GetProductOptionsListResponse>();
            int limit = 1000;
            int offset = 0;
            int max_cycles = 100;
            for (int i = 1; i < max_cycles; i++)
            {
                RequestThrottling();
                var response = this.stProduct.GetProductOptionsList(new stProduct.GetProductOptionsList()
                {
                    _session_hash = session,
                    _offset = offset.ToString(),
                    _limit = limit.ToString(),
                    product_code = code,
                    product_id = parent_product_id?.ToString()
                });
                options.AddRange(response);
                if (response.Count() >= limit)
                {
                    offset = limit * i;
                    continue;
                }
                break;
            }
            return options;
        }

        /// <summary>
        /// Forces a fresh login without storing the hash, so the session property stays as it was.
        /// </summary>
        public void TestOpenSession()
        {
            this.OpenSession();
        }

        /// <summary>
        /// Collects every shop record that uses this code: the product with that code, if any, then
        /// all options whose product_code matches. Each entry carries the code as its symbol.
        /// Options also carry their parent id, which CreateProduct uses in its duplicate message.
        /// </summary>
        public IEnumerable<ProductOrOption> GetProductOrOptions(string code)
        {
            var result = new List<ProductOrOption>();

            stProduct.GetProductByCode req = new stProduct.GetProductByCode();
            req.code = code;
            req._session_hash = this.session;
            try
            {
                //znajdź produkt
                RequestThrottling();
                var productResp = this.stProduct.GetProductByCode(req);
                // A response with an empty code is treated as "no product", so no entry is added.
                if (!string.IsNullOrEmpty(productResp.code))
                {
                    result.Add(new ProductOrOption()
                    {
                        id = Convert.ToInt64(productResp.id),
                        symbol = code
                    });
                }
            }
            catch (Exception e) {
                // The exact server message text is how "no product with this code" is recognised.
                // Any other error stops the search and reaches the caller.
                if (e.Message != "Błędny numer ID.") throw e;
            }
           
            int op_limit = 100;
            int op_offset = 0;
            // Unlike the other paged loops, this one has no cycle cap. It ends only when a page
            // holds fewer than 100 options.
            for (; ; )
            {
                //znajdź opcje
                stProduct.GetProductOptionsList listreq = new stProduct.GetProductOptionsList();
                listreq.product_code = code;
                listreq._session_hash = session;
                listreq._limit = op_limit.ToString(); ;
                listreq._offset = op_offset.ToString();
                RequestThrottling();
                var optionsRes = this.stProduct.GetProductOptionsList(listreq);
                // The offset is advanced right after the request, before the page is processed.
                // The next iteration therefore asks for the following 100 rows.
                op_offset += op_limit;
                result.AddRange(optionsRes.Select(o => new ProductOrOption()
                {
                    id = Convert.ToInt64(o.id),
                    parent_id = Convert.ToInt64(o.product_id),
                    symbol = code
                }));

                // Options found by code are merged into the static option cache of the parent of
                // the first option on the page, once that parent's whole option list is cached, and
                // only ids not already cached are added.
                if (optionsRes.Any())
                {
                    long productId = Convert.ToInt64(optionsRes.First().product_id);
                    if (GetProductOptionsListCache.ContainsKey(productId))
                    {
                        foreach (var option in optionsRes)
                        {
                            // Checks each option by id against the cached array, and rebuilds the
                            // array with the option added when it is missing. A page with n new
                            // options makes n copies of the array.
                            if (!GetProductOptionsListCache[productId].Where(o => o.id == option.id).Any())
                            {
                                var list = GetProductOptionsListCache[productId].ToList();
                                list.Add(option);
                                GetProductOptionsListCache[productId] = list.ToArray();
                            }
                        }
                    }
                }
                if (optionsRes.Count() < op_limit) break;
            }
            return result;
        }

        /// <summary>
        /// Adds one product and returns its new shop id. Producer and tax are resolved first, and
        /// the call throws if any product or option already uses the symbol. The request is then
        /// filled with price, promotion, wholesale and old prices, and dimensions, and sent.
        /// Afterwards images are uploaded, extra-warehouse stock is set when configured, and the
        /// product is assigned to each listed category.
        /// </summary>
        public int CreateProduct(Broker.BrokerTypes.Product product)
        {
            // Runs before the duplicate check below. An unknown manufacturer is therefore added to
            // the shop even when the symbol later turns out to exist.
            int? producer_id = MapProducerId(product.manufacturer);

            int tax_id = 0;

            //http://doc.telvatro.pl/backend-PL#!/stProduct/AddProduct

            //szukaj podobnego symbolu 

            int? category_id = null;
            if(product.categories != null && product.categories.Any())
            {
                // Only the first category becomes the main category in AddProduct. The full list
                // is assigned after creation, and only when there is more than one.
                category_id = product.categories.First();
            }
            if(product.Price != null)
            {
                // A VAT rate that matches no shop tax makes GetTaxIdByRate throw, and the product
                // is not created.
                tax_id = this.GetTaxIdByRate(product.Price.vat_rate);
            }
            else
            {
                // With no Price, the shop's default tax (is_default "1") is used. If there is
                // none, the tax id becomes 0.
                tax_id = Convert.ToInt32(taxes.Where(t => t.is_default == "1").FirstOrDefault()?.id ?? "0");
            }

            var existingProducts = GetProductOrOptions(product.symbol);
            if (existingProducts.Any())
            {
                // Lists every match, options as "parent / option" and products by id alone. For
                // example, product 12 plus option 345 of product 10 give "12,10 / 345".
                throw new Exception(string.Format("Istnieje już produkt lub opcja o symbolu '{0}' ({1})", product.symbol, String.Join(",", existingProducts.Select(e => e.is_option ? string.Format("{0} / {1}", e.parent_id, e.id) : string.Format("{0}", e.id)))));
            }

            // Missing quantity and weight are sent as 0. The ...Specified flags must be true, or
            // the serializer leaves those value-type fields out of the message.
            var request = new stProduct.AddProduct()
            {
                _session_hash = session,
                name = product.name,
                code = product.symbol,
                description = product.description,
                short_description = product.short_description,
                active = product.enabled ? "1" : "0",
                stock = Convert.ToDouble(product.quantity ?? 0),
                stockSpecified = true,
                tax_id = tax_id.ToString(),
                weight = Convert.ToDouble(product.weight ?? 0),
                weightSpecified = true,
                producer_id = producer_id?.ToString(),
                category_id = category_id?.ToString(),
                man_code = product.ean
            };

            //cena jest wymagana
            //jeżeli cena promocyjna >0 
            //price = cena promocyjna 
            //old_price = Price.price_net 
            //    w przeciwnym przypadku old_price nie wysyłamy .
            {
                // In gross mode both prices are sent. FromGrossToNet(2) is called on the product's
                // own Price object before its price_net is read, so that object is changed for the
                // caller as well.
                if (context.prices_brutto)
                {
                    request.price_brutto = Convert.ToDouble(product.Price.price_gross);
                    request.price_bruttoSpecified = true;
                    product.Price.FromGrossToNet(2);
                    request.price = Convert.ToDouble(product.Price.price_net);
                }
                else
                {
                    //różnice w cenie netto: gdy mam cenę 7.9754, to wychodzi cena brutto 9.81 (zaokrąglone do dwóch miejsc)
                    //i przy dodawaniu produktu sklep przelicza cenę brutto 9.81 na netto: 7.98 i ta ostateczna cena jest inna niż u brokera
                    request.price = Convert.ToDouble(product.Price.price_net);
                }
                // A promotion counts only when its gross price is positive and below the regular
                // gross price. For example, with a regular 123.00, a promo of 99.00 applies, while
                // 0 or 130.00 is ignored and no old price is sent.
                bool promo = false;
                if (product.PromoPrice != null &&
                    product.PromoPrice.price_gross < product.Price.price_gross &&
                    product.PromoPrice.price_gross > 0)
                {
                    promo = true;
                }
                if (promo)
                {
                    if (context.prices_brutto)
                    {
                        // The regular gross price set above moves to old_price_brutto, which shows
                        // as the crossed-out price, and the promo gross price replaces it.
                        request.old_price_brutto = request.price_brutto;
                        request.old_price_bruttoSpecified = true;
                        request.price_brutto = Convert.ToDouble(product.PromoPrice.price_gross);
                    }
                    else
                    {
                        request.old_price = request.price;
                        request.old_priceSpecified = true;
                        request.price = Convert.ToDouble(product.PromoPrice.price_net);
                        // With recalculation on, the promo net price is rebuilt through
                        // FromGrossToNet(6) on the PromoPrice object. The result is sent rounded
                        // to 6 decimals instead of the net value supplied.
                        if (context.net_price_recalculation)
                        {
                            product.PromoPrice.FromGrossToNet(6);
                            request.price = Convert.ToDouble(Math.Round(product.PromoPrice.price_net, 6));
                        }
                    }
                }
            }
            // Each configured mark picks the IndividualPrice whose mark equals it exactly, and
            // that entry's price is sent. When no entry matches, the field is left unset. Every
            // IndividualPrice needs a mark child, or .Value throws. The price text is parsed with
            // the current culture.
            if (product.ExtendedProperties != null)
            {
                if (!string.IsNullOrEmpty(context.price_wholesale_a))
                {
                    var price_wholesale_a_str = product.ExtendedProperties.Element("ExtendedPrices")?.Elements("IndividualPrice").Where(ip => ip.Element("mark").Value == context.price_wholesale_a)?.FirstOrDefault()?.Element("price")?.Value;
                    decimal? price_wholesale_a = price_wholesale_a_str != null ? (decimal?)Convert.ToDecimal(price_wholesale_a_str) : null;
                    if (price_wholesale_a != null)
                    {
                        request.wholesale_a_netto = Convert.ToDouble(price_wholesale_a);
                        request.wholesale_a_nettoSpecified = true;
                    }
                }
                if (!string.IsNullOrEmpty(context.price_wholesale_b))
                {
                    var price_wholesale_b_str = product.ExtendedProperties.Element("ExtendedPrices")?.Elements("IndividualPrice").Where(ip => ip.Element("mark").Value == context.price_wholesale_b)?.FirstOrDefault()?.Element("price")?.Value;
                    decimal? price_wholesale_b = price_wholesale_b_str != null ? (decimal?)Convert.ToDecimal(price_wholesale_b_str) : null;
                    if (price_wholesale_b != null)
                    {
                        request.wholesale_b_netto = Convert.ToDouble(price_wholesale_b);
                        request.wholesale_b_nettoSpecified = true;
                    }
                }
                if (!string.IsNullOrEmpty(context.price_wholesale_c))
                {
                    var price_wholesale_c_str = product.ExtendedProperties.Element("ExtendedPrices")?.Elements("IndividualPrice").Where(ip => ip.Element("mark").Value == context.price_wholesale_c)?.FirstOrDefault()?.Element("price")?.Value;
                    decimal? price_wholesale_c = price_wholesale_c_str != null ? (decimal?)Convert.ToDecimal(price_wholesale_c_str) : null;
                    if (price_wholesale_c != null)
                    {
                        request.wholesale_c_netto = Convert.ToDouble(price_wholesale_c);
                        request.wholesale_c_nettoSpecified = true;
                    }
                }
                if (!string.IsNullOrEmpty(context.price_old))
                {
                    var price_old_str = product.ExtendedProperties.Element("ExtendedPrices")?.Elements("IndividualPrice").Where(ip => ip.Element("mark").Value == context.price_old)?.FirstOrDefault()?.Element("price")?.Value;
                    decimal? price_old = price_old_str != null ? (decimal?)Convert.ToDecimal(price_old_str) : null;
                    if (price_old != null)
                    {
                        // Runs after the promotion block, so a matching old-price mark overwrites
                        // any old_price the promotion set. The value is always sent as given, with
                        // no comparison to the current price.
                        request.old_price = Convert.ToDouble(price_old);
                        request.old_priceSpecified = true;
                    }
                }
            }
            // Dimensions are only sent when a Dimensions element exists. After XML
            // deserialization, CalculateToCentimeters is applied before width, height and depth
            // are copied.
            var xDimensions = product.ExtendedProperties?.Element("Dimensions");
            if (xDimensions != null)
            {
                var serializer = new XmlSerializer(typeof(Dimensions));
                var dimensions = (Dimensions)serializer.Deserialize(xDimensions.CreateReader());
                if (dimensions != null)
                {
                    dimensions.CalculateToCentimeters();
                    request.width = Convert.ToDouble(dimensions.width);
                    request.widthSpecified = true;
                    request.height = Convert.ToDouble(dimensions.height);
                    request.heightSpecified = true;
                    request.depth = Convert.ToDouble(dimensions.depth);
                    request.depthSpecified = true;
                }
            }

            RequestThrottling();
            var response = this.stProduct.AddProduct(request);
            // The new id is needed by every follow-up call below, so those steps run only after
            // AddProduct succeeds.
            int product_id = Convert.ToInt32(response.id);
            //dodaj zdjęcia
            if (product.images != null && product.images.Any())
            {
                this.UploadProductImages(product, product_id);
            }

            //aktualizacja stanu magazynowego
            if (context.additionalWarehousesConfiguration?.Ready() ?? false)
            {
                this.UpdateAdditionalStock(product, product_id);
            }

            //przypisz produkt do wszystkich kategorii 
            if (product.categories?.Count() > 1)
            {
                foreach (var cat in product.categories)
                {
                    RequestThrottling();
                    var assignProduct = this.stProduct.AssignProductToCategory(new stProduct.AssignProductToCategory()
                    {
                        _session_hash = session,
                        category_id = cat.ToString(),
                        id = product_id.ToString()
                    });
                }
            }
            return product_id;
        }

        /// <summary>
        /// Picks the first shop tax whose rate, rounded, equals the given rate rounded. For
        /// example, 23 matches 23.0 and 22.6 rounds to 23. Math.Round rounds halves to even, so 7.5
        /// becomes 8 and 8.5 becomes 8. Any failure, including no match, is rethrown as one message
        /// naming the rate.
        /// </summary>
        private int GetTaxIdByRate(decimal vat_rate)
        {
            try
            {
                int? tax_id = Convert.ToInt32(taxes.Where(t => Math.Round(t.vat) == Math.Round(Convert.ToDouble(vat_rate))).First().id);
                return tax_id.Value;
            }
            catch
            {
                throw new Exception(string.Format("W sklepie nie istnieje stawka VAT o wartości {0}%", vat_rate));
            }
        }

        /// <summary>
        /// The parent price cache is reset before the shop cache is cleared, so the next
        /// UpdateOption writes parent prices again. The static option list cache is kept.
        /// </summary>
        public void ClearCache()
        {
            //after cache clearing this will be empty
            //if this data was cached, it will not be valid after clearing
            ParentProductPricesCache = new Dictionary<long, decimal>();
            RequestThrottling();
            this.stWebApiBackend.clearCache(new stWebApiBackend.clearCache()
            {
                _session_hash = session
            });
        }

        /// <summary>
        /// Returns the order exactly as the shop reports it. The id is sent as text.
        /// </summary>
        public stOrder.GetOrderResponse GetOrder(long order_id)
        {
            RequestThrottling();
            var response = this.stOrder.GetOrder(new stOrder.GetOrder()
            {
                _session_hash = session,
                id = order_id.ToString()
            });
            return response;
        }

        /// <summary>
        /// Takes the user id as a string, unlike the order methods, and passes it through
        /// unchanged.
        /// </summary>
        public stUser.GetUserResponse GetUser(string user_id)
        {
            RequestThrottling();
            var response = this.stUser.GetUser(new stUser.GetUser()
            {
                _session_hash = session,
                id = user_id
            });
            return response;
        }
        /// <summary>
        /// Returns the shop's payment records for the order as an array.
        /// </summary>
        public stOrder.GetOrderPaymentResponse[] GetOrderPayment(long order_id)
        {
            RequestThrottling();
            var response = this.stOrder.GetOrderPayment(new stOrder.GetOrderPayment()
            {
                _session_hash = session,
                order_id = order_id.ToString()
            });
            return response;
        }

        /// <summary>
        /// Reads order lines in pages of 100 and stops on the first empty page rather than a short
        /// one. An order with 5 lines therefore costs two requests. At most 10 pages, or 1000
        /// lines, are read.
        /// </summary>
        public IEnumerable<stOrder.GetOrderProductListResponse> GetOrderPositions(long order_id)
        {
            RequestThrottling();
            int limit = 100;//max 100
            int offset = 0;
            int maxRequests = 10;
            List<stOrder.GetOrderProductListResponse> output = new List<stOrder.GetOrderProductListResponse>();
            for (int i = 0; i < maxRequests; i++)
            {
                offset = limit * i;
                RequestThrottling();
                var response = this.stOrder.GetOrderProductList(new stOrder.GetOrderProductList()
                {
                    _session_hash = session,
                    order_id = order_id.ToString(),
                    _limit = limit.ToString(),
                    _offset = offset.ToString()
                });
                if (response.Length > 0)
                {
                    output.AddRange(response);
                }
                else
                {
                    break;
                }
            }
            return output;
        }

        /// <summary>
        /// Treats request_rate_per_milisecond as a minimum gap in milliseconds between the end of
        /// one call to this method and the next. For example, with 500 configured and the last call
        /// 200 ms ago, it sleeps 300 ms. Zero or a negative value turns off waiting, but the time
        /// is still recorded.
        /// </summary>
        private void RequestThrottling()
        {
            if (context.request_rate_per_milisecond > 0)
            {
                if (last_request != DateTime.MinValue)
                {
                    int msdiff = (int)(DateTime.Now - last_request).TotalMilliseconds;
                    if (msdiff < context.request_rate_per_milisecond)
                    {
                        Thread.Sleep(context.request_rate_per_milisecond - msdiff);
                    }
                }
            }
            // Recorded after any sleep, so the gap counts from when the call was released, not
            // from when it was requested.
            last_request = DateTime.Now;
        }

        /// <summary>
        /// Pobiera listę zamówień
        /// </summary>
        /// <param name="limit">liczba pobranych zamówień  0 lub <0 nieograniczony</param>
        /// <param name="order_statuses"></param>
        /// <returns></returns>
        public IEnumerable<stOrder.GetOrderListResponse> GetOrdersList(int limit, IEnumerable<int> order_statuses)
        {
            //source file has filtered timestamp by _created_from and _created_to
            //but it seems that these parameters can be used only for order status update and shop does not filter correcly those newly created
            //result orders are filtered manually where created_at >= created_from (max_date_offset)

            List<stOrder.GetOrderListResponse> orders = new List<stOrder.GetOrderListResponse>();
            // The statuses are read one at a time, in pages of 100, with at most 100 pages per
            // status.
            int request_limit = 100;
            int max_requests = 100;
            int offset = 0;
            int max_date_offset = context.max_date_offset;

            // An empty status list is rejected. A null list means no status filter, which is done
            // by one pass with status 0, and 0 sends no order_status_id.
            if (order_statuses != null)
            {
                if (!order_statuses.Any())
                {
                    throw new ArgumentException("Proszę skonfigurować statusy zamówień");
                }
            }

            if (order_statuses == null)
            {
                order_statuses = new int[1] { 0 };
            }

            // Runs after the status checks, so an empty status list is reported before a negative
            // limit.
            if (limit < 0)
            {
                throw new ArgumentOutOfRangeException("limit < 0");
            }
            foreach (var order_status in order_statuses)
            {
                // The window starts at midnight max_date_offset days back and ends at 23:59:59
                // today. For example, an offset of 3 starts at midnight three days ago. The shop
                // filters on modification time, and orders created before the window start are
                // dropped afterwards.
                DateTime modified_from = DateTime.Now.Date.AddDays(max_date_offset * -1);
                offset = 0;
                for (int i = 0; i < max_requests; i++)
                {
                    RequestThrottling();
                    var response = this.stOrder.GetOrderList(new stOrder.GetOrderList()
                    {
                        _session_hash = session,
                        _limit = request_limit.ToString(),
                        _offset = offset.ToString(),
                        _modified_from = modified_from,
                        _modified_fromSpecified = true,
                        _modified_to = DateTime.Now.Date.AddDays(1).AddSeconds(-1), //koniec dnia
                        _modified_toSpecified = true,
                        order_status_id = order_status > 0 ? order_status.ToString() : null//filter
                    });
                    orders.AddRange(response.Where(o => o.created_at >= modified_from));
                    if (response.Count() < request_limit) break;
                    offset = (i + 1) * request_limit;
                }
            }
            // Orders are deduplicated by id, because the same order can come back from more than
            // one status pass. The ids are then sorted as numbers, so "10" comes before "9". An id
            // that is not numeric makes Convert.ToInt64 throw.
            var orderIDs = orders.Select(o => o.id).Distinct().OrderByDescending(o => Convert.ToInt64(o));
            var result = new List<stOrder.GetOrderListResponse>();
            foreach (var order_id in orderIDs)
            {
                // For each id, the first copy collected is kept.
                result.Add(orders.Where(o => o.id == order_id).First());
            }
            // A limit of 0 returns every order found. A positive limit keeps that many of the
            // highest ids.
            return limit <= 0 ? result : result.Take(limit);
        }

        //order_status_id
        //1 nowe 
        //2 gotowe do wysylki
        //3 wyslane
        //4 reklamacje      system   
        //5 zakonczone
        //6 anulowane
        //7 nie odebrane
        //8 - testowe zamówienie

        /// <summary>
        /// ustaw notatki sklepu do zamówienia
        /// </summary>
        /// <param name="order_id"></param>
        /// <param name="notes"></param>
        public void UpdateOrderNotes(long order_id, string notes)
        {
            RequestThrottling();
            // Only merchant_notes is set, so other order fields are left out of the update
            // request.
            this.stOrder.UpdateOrder(new stOrder.UpdateOrder()
            {
                _session_hash = session,
                id = order_id.ToString(),
                merchant_notes = notes
            });
        }

        /// <summary>
        /// ustaw status zamówienia
        /// </summary>
        /// <param name="order_id"></param>
        /// <param name="status_id"></param>
        /// <returns>nazwa statusu</returns>
        public string SetOrderStatus(long order_id, int status_id)
        {
            RequestThrottling();
            this.stOrder.UpdateOrderStatus(new stOrder.UpdateOrderStatus()
            {
                _session_hash = session,
                id = order_id.ToString(),
                order_status_id = status_id.ToString()
            });
            // The status change is sent first, and then the name is looked up in the cached status
            // list. The method returns null when the id is not among the first 100 statuses.
            return this.order_statuses.Where(os => os.id == status_id.ToString()).FirstOrDefault()?.opt_name;
        }


        /// <summary>
        /// The first image is marked as default. The file names are a slug of the product name and
        /// index, always ending in ".jpg". For example, "Kubek Żółty" at index 0 gives
        /// "kubek-zo-ty-0.jpg", because ł has no decomposed form and is replaced by "-".
        /// </summary>
        private void UploadProductImages(Product product, long product_id)
        {
            int imageNumber = 0;
            if (product.images != null)
            {
                foreach (var image in product.images)
                {
                    RequestThrottling();
                    var res = this.stProduct.AddProductImage(new stProduct.AddProductImage()
                    {
                        _session_hash = session,
                        is_default = imageNumber == 0 ? "1" : "0",
                        product_id = product_id.ToString(),
                        image = Convert.ToBase64String(image),
                        image_filename = CreateSlug($"{product.name} {imageNumber}") + ".jpg"
                    });
                    imageNumber++;
                }
            }
        }

        /// <summary>
        /// Aktualizuj dane towarowe opcji produktu w sklepie
        /// </summary>
        /// <remarks>
        /// Method description: http://doc.telvatro.pl/backend-PL#!/stProduct/UpdateProductOption
        /// </remarks>
        /// <param name="option_id"></param>
        /// <param name="parent_product_id"></param>
        /// <param name="product"></param>
        /// <param name="update_price"></param>
        /// <param name="update_quantity"></param>
        /// <param name="update_ean"></param>
        /// <param name="update_status"></param>
        public void UpdateOption(long option_id, long parent_product_id, Product product,
            bool update_price,
            bool update_quantity,
            bool update_ean,
            bool update_status)
        {
            if (!update_quantity && !update_price && !update_ean && !update_status) return;
            decimal? min = null;
            //http://doc.telvatro.pl/backend-PL#!/stProduct/UpdateProductOption
            var request = new stProduct.UpdateProductOption()
            {
                _session_hash = session,
                option_id = option_id.ToString()
            };
            // The quantity is sent as is. A null quantity converts to 0.
            if (update_quantity)
            {
                request.stock = Convert.ToDouble(product.quantity);
                request.stockSpecified = true;
            }
            if (update_ean)
            {
                request.man_code = product.ean;
            }
            // The price sent for the option is in the shop's mode: gross when prices_brutto is
            // set, otherwise net. It is rounded to 2 decimals, or to 6 decimals after
            // recalculation.
            if (update_price)
            {
                decimal price = 0;
                bool promo = false;
                //old_price - stara (przekreślona) cena brutto lub netto w przypadku sklepu bez cen brutto
                //czy takie ceny są tylko dla promocji? 
                //w karcie produktu widzę, że taka cena jest wyświetlana - cena promocyjna 379,00 zł (471,31 zł - cena netto przekreślona, wszystko wyświetlane na ciemny) więc pytanie czy wszystkie produkty mają cenę zwyczajną ustawioną wraz z cenną promocji i pole old_price jest szóste niewykorzystane ? Jeżeli tak to nie bierzemy pod uwagę wartości nadesłanej dla pola oprice w pliku xml.
                if (product.PromoPrice != null &&
                    product.PromoPrice.price_gross < product.Price.price_gross &&
                    product.PromoPrice.price_gross > 0)
                {
                    promo = true;
                }
                if (promo)
                {
                    // The price is rounded to 2 decimals in the shop's price mode. With
                    // net_price_recalculation it is recalculated at 6 decimals: the gross price from
                    // the net one, or in a shop on net prices the net price from the gross one.
                    price = Math.Round(context.prices_brutto ? product.PromoPrice.price_gross : product.PromoPrice.price_net, 2);
                    if (context.net_price_recalculation)
                    {
                        if (context.prices_brutto) product.PromoPrice.FromNetToGross(6); else product.PromoPrice.FromGrossToNet(6);
                        price = Math.Round(context.prices_brutto ? product.PromoPrice.price_gross : product.PromoPrice.price_net, 6);
                    }  
                    // The regular price is sent unrounded as the crossed-out price, in the same
                    // mode as the option price.
                    request.old_price = Convert.ToDouble(context.prices_brutto ? product.Price.price_gross : product.Price.price_net);
                    request.old_priceSpecified = true;
                }
                else
                {
                    price = Math.Round(context.prices_brutto ? product.Price.price_gross : product.Price.price_net, 2);
                    if (context.net_price_recalculation)
                    {
                        if (context.prices_brutto) product.Price.FromNetToGross(6); else product.Price.FromGrossToNet(6);
                        price = Math.Round(context.prices_brutto ? product.Price.price_gross : product.Price.price_net, 6);
                    }
                    // Without a promotion, old_price is explicitly sent as 0, so any earlier
                    // crossed-out price is cleared.
                    request.old_price = 0;
                    request.old_priceSpecified = true;
                }
                // The decimal is formatted with the current culture, and a comma is turned into a
                // dot. For example, "12,50" becomes "12.50".
                request.price = price.ToString().Replace(',', '.');

                //dodatkowo aktualizuj cenę produktu głównego (różnica między opcją produktu a produktem głównym powoduje widoczność produktu głównego w sklepie)
                stProduct.GetProductOptionsListResponse[] options = null;
                // The parent's options are fetched once per process without a limit and then
                // served from the static cache. Later calls for the same parent see the prices
                // edited below.
                if (!GetProductOptionsListCache.ContainsKey(parent_product_id))
                {
                    var getOptionsReq = new stProduct.GetProductOptionsList();
                    getOptionsReq.product_id = parent_product_id.ToString();
                    getOptionsReq._session_hash = session;
                    RequestThrottling();
                    options = this.stProduct.GetProductOptionsList(getOptionsReq);
                    GetProductOptionsListCache.Add(parent_product_id, options);
                }
                options = GetProductOptionsListCache[parent_product_id];
                // The cached entry for this option gets its new price, so the minimum reflects it.
                // Single throws if the option id is not in the cached list.
                options.Where(o => o.id == option_id.ToString()).Single().price = price.ToString().Replace(',', '.');
                // Takes the smallest positive price, parsed with the invariant culture. For
                // example, options at "10.00", "8.50" and "0" give 8.50. If no option has a
                // positive price, Min throws before the option update is sent.
                min = options.Where(o => !string.IsNullOrEmpty(o.price) && Convert.ToDecimal(o.price, System.Globalization.CultureInfo.InvariantCulture) > 0).Min(o => Convert.ToDecimal(string.IsNullOrEmpty(o.price) ? "0" : o.price, System.Globalization.CultureInfo.InvariantCulture));

                //gdy ceny opcji są różne - produkt główny nie jest wyświetlany w sklepie, jest tylko opcjami, dlatego należy ustawić mu cenę najniższą, żeby wyświetlał się jako produkt główny
                // dlatego należy ustawić parent_product też na najtańszej cenie; 
            }
            // This reads as update_status || (update_quantity && activity_by_stock). With
            // activity_by_stock on, the option is enabled only when quantity > 0. Otherwise the
            // product's enabled flag decides.
            if (update_status || update_quantity && context.activity_by_stock)
            {
                if (context.activity_by_stock)
                {
                    request.is_stock_enabled = product.quantity > 0 ? "1" : "0";
                }
                else
                {
                    request.is_stock_enabled = product.enabled ? "1" : "0";
                }
            }
            RequestThrottling();
            var response = this.stProduct.UpdateProductOption(request);
            // min is null whenever update_price was false, so the parent product is left alone.
            var parentPrice = min;
            if (parentPrice != null)
            {
                //przy aktualizacji produktu głównego nie da się ustawić parametru is_promo - wynika to z przyjętego modelu sklepu
                if (!context.prices_brutto)
                {
                    //cena oferty u brokera jest zastąpiona najniższą ceną wariantu, najczęściej te ceny są takie same, wyjątkiem 8264 gdzie ceny
                    //postanowiliśmy odpisywać ceny z opcji na produkt główny
                    parentPrice = Math.Round((decimal)(parentPrice * ((100 + product.Price.vat_rate)/100)), 2); //from net to gross
                }
                // The parent update is skipped when the same gross price was already written for
                // this parent. The cache is set only after UpdateProduct returns.
                if (ParentProductPricesCache.ContainsKey(parent_product_id) && ParentProductPricesCache[parent_product_id] == parentPrice)
                {
                    return;
                }
                var parentProductUpdate = new stProduct.UpdateProduct();
                parentProductUpdate._session_hash = this.session;
                parentProductUpdate.id = parent_product_id.ToString();
                if (context.prices_brutto)
                {
                    parentProductUpdate.price_brutto = Convert.ToDouble(parentPrice);
                    parentProductUpdate.price_bruttoSpecified = true;
                }
                else
                {
                    // In net mode the gross value goes back to net. For example, 123.00 / 1.23 =
                    // 100.00, rounded to 2 decimals.
                    parentProductUpdate.price = Convert.ToDouble(Math.Round((decimal)parentPrice / (product.Price.vat_rate / 100 + 1), 2));
                    parentProductUpdate.priceSpecified = true;
                }
                RequestThrottling();
                var parentResponse = this.stProduct.UpdateProduct(parentProductUpdate);
                ParentProductPricesCache[parent_product_id] = (decimal)parentPrice;
            }
        }

        /// <summary>
        /// Updates the product found by its symbol. Only the fields whose flag is true are set on
        /// one UpdateProductByCode request. product_id is used for the currency prices, warehouse
        /// stock, URL and images. The currency price and warehouse calls run before the main
        /// request is sent, and images are replaced after it.
        /// </summary>
        public void UpdateProduct(Product product,
            bool update_name,
            bool update_desc,
            bool update_price,
            bool update_quantity,
            bool update_images,
            bool update_weight,
            bool update_url,
            bool update_status,
            bool update_short_desc,
            bool update_manufacturer,
            bool update_category,
            bool update_ean,
            long product_id)
        {
            var request = new stProduct.UpdateProductByCode();
            request._session_hash = this.session;

            request.code = product.symbol;
            if (update_name)
            {
                request.name = product.name;
            }
            if (update_desc)
            {
                request.description = product.description;
            }
            if (update_price)
            {
                if (context.prices_brutto)
                {
                    request.price_brutto = Convert.ToDouble(product.Price.price_gross);
                    request.price_bruttoSpecified = true;
                }
                else
                {
                    request.price = Convert.ToDouble(product.Price.price_net);
                    request.priceSpecified = true;
                    if (context.net_price_recalculation)
                    {
                        // With recalculation, the net price is rebuilt from this Price object,
                        // which is changed for the caller, and it replaces the net value set just
                        // above.
                        product.Price.FromGrossToNet(6);
                        request.price = Convert.ToDouble(Math.Round(product.Price.price_net, 6));
                    }
                }
                // The tax id is sent together with the price, so a VAT rate the shop lacks makes
                // the whole update throw before anything is sent.
                request.tax_id = GetTaxIdByRate(product.Price.vat_rate).ToString();
                bool promo = false;
                if (product.PromoPrice != null &&
                    product.PromoPrice.price_gross < product.Price.price_gross &&
                    product.PromoPrice.price_gross > 0)
                {
                    promo = true;
                }
                if (promo)
                {
                    if (context.prices_brutto)
                    {
                        request.old_price_brutto = request.price_brutto;
                        request.old_price_bruttoSpecified = true;
                        request.price_brutto = Convert.ToDouble(product.PromoPrice.price_gross);
                    }
                    else
                    {
                        request.old_price = request.price;
                        request.old_priceSpecified = true;
                        request.price = Convert.ToDouble(product.PromoPrice.price_net);
                        if (context.net_price_recalculation)
                        {
                            product.PromoPrice.FromGrossToNet(6);
                            request.price = Convert.ToDouble(Math.Round(product.PromoPrice.price_net, 6));
                        }
                    }   
                }
                else
                {
                    // With no promotion, old_price 0 clears the crossed-out price, unless the
                    // old-price mark below sets one again.
                    request.old_price = 0;
                    request.old_priceSpecified = true;
                }
                if (product.ExtendedProperties != null)
                {
                    if (!string.IsNullOrEmpty(context.price_wholesale_a))
                    {
                        var price_wholesale_a_str = product.ExtendedProperties.Element("ExtendedPrices")?.Elements("IndividualPrice").Where(ip => ip.Element("mark").Value == context.price_wholesale_a)?.FirstOrDefault()?.Element("price")?.Value;
                        decimal? price_wholesale_a = price_wholesale_a_str != null ? (decimal?)Convert.ToDecimal(price_wholesale_a_str) : null;
                        if (price_wholesale_a != null)
                        {
                            request.wholesale_a_netto = Convert.ToDouble(price_wholesale_a);
                            request.wholesale_a_nettoSpecified = true;
                        }
                    }
                    if (!string.IsNullOrEmpty(context.price_wholesale_b))
                    {
                        var price_wholesale_b_str = product.ExtendedProperties.Element("ExtendedPrices")?.Elements("IndividualPrice").Where(ip => ip.Element("mark").Value == context.price_wholesale_b)?.FirstOrDefault()?.Element("price")?.Value;
                        decimal? price_wholesale_b = price_wholesale_b_str != null ? (decimal?)Convert.ToDecimal(price_wholesale_b_str) : null;
                        if (price_wholesale_b != null)
                        {
                            request.wholesale_b_netto = Convert.ToDouble(price_wholesale_b);
                            request.wholesale_b_nettoSpecified = true;
                        }
                    }
                    if (!string.IsNullOrEmpty(context.price_wholesale_c))
                    {
                        var price_wholesale_c_str = product.ExtendedProperties.Element("ExtendedPrices")?.Elements("IndividualPrice").Where(ip => ip.Element("mark").Value == context.price_wholesale_c)?.FirstOrDefault()?.Element("price")?.Value;
                        decimal? price_wholesale_c = price_wholesale_c_str != null ? (decimal?)Convert.ToDecimal(price_wholesale_c_str) : null;
                        if (price_wholesale_c != null)
                        {
                            request.wholesale_c_netto = Convert.ToDouble(price_wholesale_c);
                            request.wholesale_c_nettoSpecified = true;
                        }
                    }
                    if (!string.IsNullOrEmpty(context.price_old))
                    {
                        var price_old_str = product.ExtendedProperties.Element("ExtendedPrices")?.Elements("IndividualPrice").Where(ip => ip.Element("mark").Value == context.price_old)?.FirstOrDefault()?.Element("price")?.Value;
                        decimal? price_old = price_old_str != null ? (decimal?)Convert.ToDecimal(price_old_str) : null;
                        if (price_old != null)
                        {
                            // The old price is sent only when it is at least 0.01 above the net
                            // price. It is always compared with price_net, even in gross mode. For
                            // example, net 100 with an old price of 120 gives a diff of -20, so it
                            // is sent, while 100.005 gives -0.005, so 0 is sent.
                            decimal min_diff = -0.01m;
                            decimal? diff = product.Price.price_net - price_old;
                            if (diff <= min_diff)
                            {
                                request.old_price = Convert.ToDouble(price_old);
                            }
                            else
                            {
                                request.old_price = 0;
                            }
                            request.old_priceSpecified = true;
                        }
                    }
                    // Currency prices are handled only inside the ExtendedProperties branch. Every
                    // configured code is checked first, so a missing currency throws before any
                    // existing price is deleted. Existing prices are then cleared and only
                    // positive prices re-added, matching marks case-insensitively.
                    if (context.currency_prices.Any())
                    {
                        foreach (var code in context.currency_prices)
                        {
                            if (!currencies.ContainsKey(code.ToLower()))
                            {
                                throw new Exception("W sklepie nie istnieje waluta o nazwie '" + code + "'");
                            }
                        }

                        ClearProductCurrencyPrices(product_id);

                        foreach (var currency_price in context.currency_prices)
                        {
                            var price_str = product.ExtendedProperties
                                .Element("ExtendedPrices")?
                                .Elements("IndividualPrice")
                                .Where(ip => ip.Element("mark").Value.ToLower() == currency_price.ToLower())?
                                .FirstOrDefault()?
                                .Element("price")?.Value;
                            decimal? price = price_str != null ? (decimal?)Convert.ToDecimal(price_str) : null;
                            if (price != null && price > 0)
                            {
                                RequestThrottling();
                                this.stProduct.AddProductPrice(new stProduct.AddProductPrice()
                                {
                                    currency_id = currencies[currency_price.ToLower()].ToString(),
                                    product_id = product_id.ToString(),
                                    price = Convert.ToDouble(price),
                                    priceSpecified = true,
                                    tax_id = GetTaxIdByRate(product.Price.vat_rate).ToString(),
                                    _session_hash = session
                                });
                            }
                        }
                    }
                }
            }
            if (update_ean)
            {
                request.man_code = product.ean;
            }
            // The activity set here from stock can be overridden later, because update_status
            // assigns request.active after this block.
            if (update_quantity)
            {
                request.stock = Convert.ToDouble(product.quantity);
                request.stockSpecified = true;
                if (context.activity_by_stock)
                {
                    request.active = product.quantity > 0 ? "1" : "0";
                }
                if (context.additionalWarehousesConfiguration?.Ready() ?? false)
                {
                    // With skipMainWarehouse, stockSpecified is false, so the stock field is left
                    // out and the main warehouse stock is not touched. Only the mapped warehouses
                    // are written.
                    if (context.additionalWarehousesConfiguration.skipMainWarehouse)
                    {
                        request.stock = 0;
                        request.stockSpecified = false;
                    }
                    // This runs before the main update request. If that request later fails, the
                    // warehouse stock has already changed.
                    UpdateAdditionalStock(product, product_id);
                }
            }
            if (update_weight)
            {
                request.weight = Convert.ToDouble(product.weight);
                request.weightSpecified = true;
                var xDimensions = product.ExtendedProperties?.Element("Dimensions");
                if (xDimensions != null)
                {
                    var serializer = new XmlSerializer(typeof(Dimensions));
                    var dimensions = (Dimensions)serializer.Deserialize(xDimensions.CreateReader());
                    if (dimensions != null)
                    {
                        dimensions.CalculateToCentimeters();
                        request.width = Convert.ToDouble(dimensions.width);
                        request.widthSpecified = true;
                        request.height = Convert.ToDouble(dimensions.height);
                        request.heightSpecified = true;
                        request.depth = Convert.ToDouble(dimensions.depth);
                        request.depthSpecified = true;
                    }
                }
            }
            // Both flags are required. The URL text is the product name, a space and the id, for
            // example "Kubek 42".
            if (update_url & update_name)
            {

                request.url = string.Format("{0} {1}", product.name, product_id);
            }
            if (update_status)
            {
                request.active = product.enabled ? "1" : "0";
            }
            if (update_short_desc)
            {
                request.short_description = product.short_description;
            }
            if (update_manufacturer)
            {
                // An empty manufacturer gives null here. An unknown one is created in the shop, as
                // in CreateProduct.
                request.producer_id = MapProducerId(product.manufacturer)?.ToString();
            }
            if (update_category)
            {
                if (product.categories != null && product.categories.Any())
                {
                    request.category_id = product.categories.First().ToString();
                }
                else
                {
                    // With no categories, category_id is sent as null.
                    request.category_id = null;
                }
            }
            RequestThrottling();
            if (context.Log_UpdateProductByCode)
            {
                // The request is logged before it is sent, so a failed update is still recorded.
                DumpObject(request);
            }
            var response = this.stProduct.UpdateProductByCode(request);
            if (update_images)
            {
                // All existing images are deleted before the product's images are uploaded again.
                // With no images on the product, the shop ends up with none.
                this.DeleteProductImages(product_id);
                this.UploadProductImages(product, product_id);
            }
        }

        /// <summary>
        /// Appends one line per request to TelvatroLog.txt in the working directory: a timestamp
        /// and the JSON of the request with the session hash removed. Any error is swallowed, so
        /// logging never stops an update.
        /// </summary>
        private void DumpObject(object request)
        {
            try
            {
                string text = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") ?? "";
                if (request == null) {
                    text += "(null)";
                }
                else
                {
                    var json = JToken.FromObject(request);
                    (json as JObject)?.Remove("_session_hash");
                    text += json.ToString(Formatting.None);
                }
                text += "\r\n";
                System.IO.File.AppendAllText("TelvatroLog.txt", text);
            }
            catch { }
        }

        /// <summary>
        /// Builds a map from shop warehouse id to stock. Each availability id found in
        /// warehouse_mapping is translated, and its name is parsed as the quantity using the
        /// current culture. Unmapped ids are skipped, and when two map to the same warehouse the
        /// later one wins. One throttled call is then made per warehouse.
        /// </summary>
        private void UpdateAdditionalStock(Product product, long product_id)
        {
            Dictionary<int, decimal> additionalWarehouseStocks = new Dictionary<int, decimal>();
            if (context.additionalWarehousesConfiguration?.Ready() ?? false)
            {
                if (product.ProductAviability != null)
                {
                    foreach (var availability in product.ProductAviability)
                    {
                        if (context.additionalWarehousesConfiguration.warehouse_mapping.ContainsKey(availability.id))
                        {
                            additionalWarehouseStocks[context.additionalWarehousesConfiguration.warehouse_mapping[availability.id]] =  Convert.ToDecimal(availability.name);
                        }
                    }
                }
            }
            foreach (var additionalStock in additionalWarehouseStocks)
            {
                RequestThrottling();
                this.stWarehouses.UpdateWarehouseProductStock(new pl.rendanor.karo.UpdateWarehouseProductStock()
                {
                    _session_hash = session,
                    product_id = product_id.ToString(),
                    warehouse_id = additionalStock.Key.ToString(),
                    stock = Convert.ToDouble(additionalStock.Value),
                    stockSpecified = true
                });
            }
        }


        /// <summary>
        /// Shipping methods are not read from a shop list. They are the distinct non-empty delivery
        /// names on up to 1000 orders in the GetOrdersList date window, and each name serves as
        /// both id and name.
        /// </summary>
        public GetShippingMethodsCommandResult GetShippingMethods()
        {
            var orders = GetOrdersList(1000, null);
            var result = new GetShippingMethodsCommandResult();
            var methods = orders.Where(o => !string.IsNullOrEmpty(o.order_delivery_name)).Select(o => o.order_delivery_name).Distinct();
            result.ShippingMethods = new List<IdNamePair>(methods.Select(m => new IdNamePair(m, m)));
            return result;
        }

        /// <summary>
        /// Reads the product's currency prices once, limited to the first 10, and deletes each by
        /// its currency id.
        /// </summary>
        private void ClearProductCurrencyPrices(long product_id)
        {
            RequestThrottling();
            var prices = this.stProduct.GetProductPriceList(new stProduct.GetProductPriceList()
            {
                product_id = product_id.ToString(),
                _session_hash = session,
                _offset = "0",
                _limit = "10"
            });
            foreach (var price in prices)
            {
                RequestThrottling();
                this.stProduct.DeleteProductPrice(new stProduct.DeleteProductPrice()
                {
                    currency_id = price.currency_id,
                    product_id = product_id.ToString(),
                    _session_hash = session
                });
            }
        }

        /// <summary>
        /// Usuń wszystkie zdjęcia produktu
        /// </summary>
        /// <param name="product_id"></param>
        private void DeleteProductImages(long product_id)
        {
            // Deletes one image per call. GetProductImages returns at most the first 100.
            var images = this.GetProductImages(product_id);
            foreach (var image in images)
            {
                RequestThrottling();
                this.stProduct.DeleteProductImage(new stProduct.DeleteProductImage()
                {
                    _session_hash = session,
                    id = image.id
                });
            }
        }

        /// <summary>
        /// Pobierz wszytskie zdjęcia produktu
        /// </summary>
        /// <param name="product_id"></param>
        /// <returns></returns>
        public IEnumerable<stProduct.GetProductImageListResponse> GetProductImages(long product_id)
        {
            RequestThrottling();
            // A single request with limit 100. Images beyond the first 100 are not returned.
            return this.stProduct.GetProductImageList(new stProduct.GetProductImageList()
            {
                _session_hash = session,
                product_id = product_id.ToString(),
                _limit = "100",
                _offset = "0"
            });
        }

        //napis zmieniany na slug np 32"ips-uhd 
        //https://www.webforefront.com/stringmethods/stringreplace.html
        static string CreateSlug(string name)
        {
            string friendly_name = name;
            // make it lower case
            friendly_name = RemoveDiacritics(friendly_name);
            friendly_name = friendly_name.ToLower();
            // replace all characters that are not a-z or 0-9 with '-'
            var rgx = new Regex("[^a-zA-Z0-9]");
            friendly_name = rgx.Replace(friendly_name, "-");
            friendly_name = friendly_name.Replace("--", "-");
            friendly_name = friendly_name.Trim(new char[] { ' ', '-' });
            return friendly_name;
        }

        public stProduct.GetProductResponse GetProductById(long product_id)
        {
            RequestThrottling();
            var response = this.stProduct.GetProduct(new stProduct.GetProduct()
            {
                _session_hash = session,
                id = product_id.ToString()
            });
            return response;
        }

        /// <summary>
        /// FormD splits accented letters into a base letter and combining marks, and the loop drops
        /// the nonspacing marks. For example, "é" becomes "e". Letters with no decomposition, such
        /// as ł, stay as they are, and the result is left in decomposed form.
        /// </summary>
        public static string RemoveDiacritics(string s)
        {
            //dzielimy podany tekst po formie kompozycji https://docs.microsoft.com/en-us/dotnet/api/system.text.normalizationform?view=net-5.0
            String normalizedString = s.Normalize(NormalizationForm.FormD);
            StringBuilder stringBuilder = new StringBuilder();
            //iterujemy przez znaki dzielac je na dopelnienie i znaki odrebne
            for (int i = 0; i < normalizedString.Length; i++)
            {
                char c = normalizedString[i];
                if (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c) != System.Globalization.UnicodeCategory.NonSpacingMark)
                    stringBuilder.Append(c);
            }

            return stringBuilder.ToString();
        }

        //cached data
        IEnumerable<stProduct.GetTaxListResponse> _taxes = null;
        /// <summary>
        /// Pages through all shop taxes 100 at a time, up to 100 pages, on first read and keeps
        /// them for this instance. GetTaxIdByRate and the default tax lookup in CreateProduct read
        /// it.
        /// </summary>
        public IEnumerable<stProduct.GetTaxListResponse> taxes
        {
            get
            {
                if (_taxes == null)
                {
                    List<stProduct.GetTaxListResponse> output = new List<stProduct.GetTaxListResponse>();
                    int limit = 100;
                    int offset = 0;
                    int maxcycles = 100;
                    for (int i = 0; i < maxcycles; i++)
                    {
                        offset = i * limit;
                        RequestThrottling();
                        var response = this.stProduct.GetTaxList(new stProduct.GetTaxList()
                        {
                            _session_hash = session,
                            _offset = offset.ToString(),
                            _limit = limit.ToString()
                        });
                        output.AddRange(response);
                        if (response.Count() < limit) break;
                    }
                    _taxes = output;
                }
                return _taxes;
            }
        }

        IEnumerable<stOrder.GetOrderStatusListResponse> _order_statuses = null;
        /// <summary>
        /// Loaded with a single request for the first 100 statuses and cached for this instance.
        /// SetOrderStatus reads it to return a status name.
        /// </summary>
        public IEnumerable<stOrder.GetOrderStatusListResponse> order_statuses { get {
                if (_order_statuses == null)
                {
                    RequestThrottling();
                    var response = this.stOrder.GetOrderStatusList(new stOrder.GetOrderStatusList()
                    {
                        _session_hash = session,
                        _limit = "100",
                        _offset = "0"
                    });
                    _order_statuses = response;
                }
                return _order_statuses;
            } 
        }


        /// <summary>
        /// The offset step (max_iter) equals the page size (limit), so the pages follow one another
        /// without gaps. Names are lowercased, so names that differ only in case collapse into one
        /// key, and the last one read wins.
        /// </summary>
        private Dictionary<String, int> GetCurrencies()
        {
            Dictionary<String, int> output = new Dictionary<String, int>();
            int limit = 100;
            int cycles = 100;
            int max_iter = 100;
            for (int i = 0; i < cycles; i++)
            {
                RequestThrottling();
                var currencies = this.stCurrency.GetCurrencyList(new stCurrency.GetCurrencyList()
                {
                    _session_hash = session,
                    _offset = (i * max_iter).ToString(),
                    _limit = limit.ToString()
                });
                foreach (var cur in currencies)
                {
                    output[cur.name.ToLower()] = Convert.ToInt32(cur.id);
                }
                if (currencies.Count() < max_iter)
                {
                    break;
                }
            }
            return output;
        }

        /// <summary>
        /// zwraca listę wszystkich producentów zdefiniowanych w sklepie
        /// </summary>
        /// <returns></returns>
        private Dictionary<String, int> GetShopProducers()
        {
            Dictionary<String, int> output = new Dictionary<String, int>();
            int limit = 100;
            int cycles = 100;
            int max_iter = 100;
            for (int i = 0; i < cycles; i++)
            {
                RequestThrottling();
                var producers = this.stProducer.GetProducerList(new stProducer.GetProducerList()
                {
                    _session_hash = session,
                    _offset = (i * max_iter).ToString(),
                    _limit = limit.ToString()
                });
                foreach (var prod in producers)
                {
                    output[prod.name.ToLower()] = Convert.ToInt32(prod.id);
                }
                if (producers.Count() < max_iter)
                {
                    break;
                }
            }
            return output;
        }

        /// <summary>
        /// Looks up the trimmed, lowercased name. For example, " Foo " and "FOO" both look up
        /// "foo". An unknown name is sent trimmed but not lowercased to AddProducer, and the new id
        /// is cached under the lowercase key and returned. An empty name gives null.
        /// </summary>
        private int? MapProducerId(string manufacturer)
        {
            if (string.IsNullOrEmpty(manufacturer)) return null;
            //id mrka formaty-xml/#!/stProducer/GetProducerList
            manufacturer = manufacturer.Trim();
            if (this.producers.ContainsKey(manufacturer.ToLower()))
            {
                return this.producers[manufacturer.ToLower()];
            }
            else
            {
                RequestThrottling();
                var addProducerResponse = this.stProducer.AddProducer(new stProducer.AddProducer()
                {
                    _session_hash = this.session,
                    name = manufacturer
                });
                this.producers[manufacturer.ToLower()] = Convert.ToInt32(addProducerResponse.id);
                return Convert.ToInt32(addProducerResponse.id);
            }
        }

        /// <summary>
        /// Sends no session hash, so calling it does not trigger a login. A null response gives
        /// null.
        /// </summary>
        public string GetApiVersion()
        {
            RequestThrottling();
            var response = this.stWebApiBackend.getVersion(new stWebApiBackend.getVersion());
            return response?.version;
        }

        /// <summary>
        /// Pages through the categories 100 at a time until a short page, with at most 100 pages.
        /// </summary>
        public IEnumerable<stCategory.GetCategoryListResponse> GetCategories()
        {
            List<stCategory.GetCategoryListResponse> list = new List<stCategory.GetCategoryListResponse>();
            int maxiter = 100;
            int limit = 100;
            int offset = 0;
            for (int i = 0; i < maxiter; i++)
            {
                offset = i * limit;
                RequestThrottling();
                var response = this.stCategory.GetCategoryList(new stCategory.GetCategoryList()
                {
                    _session_hash = session,
                    _offset = offset.ToString(),
                    _limit = limit.ToString()
                });
                list.AddRange(response);
                if (response.Count() < limit) break;
            }
            return list;
        }

        /// <summary>
        /// Nothing is held that needs releasing here. Clients and caches stay with the instance
        /// until it is collected.
        /// </summary>
        public void Dispose()
        {
            
        }
    }
}
