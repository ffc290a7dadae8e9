/*
 * Wraps a web store's REST API for a synchronisation broker. It authenticates, reads orders,
 * products, stock rows and store settings, and builds or sends changes. The private REST wrapper
 * is created by Open, which runs on the first read of the client property; Open then fetches an
 * access token and makes sure two hidden order fields exist. Most readers use one loop: request
 * page 1 with limit 50, take the page count from the reply, and keep requesting until that count
 * is reached. Product and stock writes come back as BulkCommand objects for ExecuteBulk, while
 * image, attribute, field and order changes are sent at once. Lookup lists are cached in fields
 * after their first fetch.
 */
using Broker.BrokerTypes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ShoperREST.Shoper.Types;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Net;
using System.Text;
using System.Xml.Linq;

namespace ShoperREST.Shoper
{
    /// <summary>
    /// One instance holds one authorised session and its caches. No shown code clears the caches,
    /// so data changed in the store later is only seen through the Get methods that refetch, or
    /// through a new instance.
    /// </summary>
    public class ShoperRESTClient : IDisposable
    {
        #region CONSTANTS

        /// <summary>
        /// Exact default-language names of the two hidden order fields. PrepareAdditionalFields and
        /// the AdditionalFieldId_ accessors find the fields by comparing names with these strings,
        /// so changing a value here hides the existing fields and makes Open create new ones.
        /// </summary>
        const string additional_field_dokument = "[SubSync] Numer dokumentu sprzedaży";
        const string additional_field_imported = "[SubSync] Zamówienie zaimportowane";
        /// <summary>
        /// Path placed between the endpoint base and each command. GetCommandUrl trims the slashes
        /// from both of its neighbours, so these leading and trailing slashes are the only
        /// separators in the final URL.
        /// </summary>
        const string endpoint_dir = "/webapi/rest/";
        #endregion

        #region Members

        /// <summary>
        /// Settings read throughout the class: endpoint, credentials, request delay, default
        /// language, product identifier mode, warehouse mapping, code page size and configured
        /// field names.
        /// </summary>
        Context context;
        /// <summary>
        /// Backing field of the client property. While it is null, reading client calls Open.
        /// </summary>
        private REST _client;
        /// <summary>
        /// Filled by the matching accessor on its first read and kept for the life of the instance.
        /// </summary>
        private List<IdNamePair> _OrderStatuses;
        private List<IdNamePair> _Currencies;
        private List<IdNamePair> _ShippingMethods;
        private List<Broker.BrokerTypes.TaxRate> _TaxRates;
        private List<ShoperREST.Shoper.Types.AdditionalFields.List> _AdditionalFields;
        /// <summary>
        /// Set as a side effect of GetCategories, GetTaxRates, GetProductOptions, GetProducers,
        /// GetOptionGroups and GetOptionValues. Every call to one of those methods refetches the
        /// data and replaces the cached value.
        /// </summary>
        private IEnumerable<ShoperREST.Shoper.Types.CategoriesTree.CategoriesTreeItem> _Categories;
        private IEnumerable<ShoperREST.Shoper.Types.TaxRates.List> _StoreTaxRates;
        private IEnumerable<ShoperREST.Shoper.Types.ProductOptions.List> _ProductOptions;
        private IEnumerable<ShoperREST.Shoper.Types.Producers.List> _Producers;
        private IEnumerable<ShoperREST.Shoper.Types.OptionGroups.List> _OptionGroups;
        private IEnumerable<ShoperREST.Shoper.Types.OptionValues.List> _OptionValues;
        /// <summary>
        /// Category used when a product has no categories. The getter reads the category tree only
        /// while the backing field is 0. If the first category id in the tree were 0, the value
        /// would stay 0 and the tree would be requested again on every read.
        /// </summary>
        private int default_category_id
        {
            get
            {
                if (_default_category_id == 0)
                {
                    _default_category_id = GetDefaultCategoryId();
                }
                return _default_category_id;
            }
        }
        private int _default_category_id = 0;



        #endregion

        #region Constructor

        /// <summary>
        /// Only stores the settings. No request is sent until Open runs, either directly or through
        /// the first use of the client property.
        /// </summary>
        public ShoperRESTClient(Context context)
        {
            // This setting applies to the whole process. It replaces any earlier value instead of
            // adding to it, so every later connection in the process that relies on
            // ServicePointManager uses TLS 1.2 only.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            this.context = context;
        }
        #endregion

        #region Methods
        /// <summary>
        /// The wrapper must be assigned first. GetAccessToken and PrepareAdditionalFields both read
        /// the client property, and while _client is still null that property would call Open again
        /// without end. A second explicit call builds a new wrapper and fetches a new token.
        /// </summary>
        public void Open()
        {
            // The configured request rate is passed to the wrapper. GetImage later calls its
            // DelayIfNeeded before downloading outside it.
            client = new REST(context.request_rate_msec);
            Auth authorization = GetAccessToken();
            client.SetAccessToken(authorization.access_token);

            // This runs only after the token is set, because it reads the store's additional
            // fields through the API and may insert new ones.
            PrepareAdditionalFields();
        }
        /// <summary>
        /// Sends client_id and client_secret as form parameters to the auth command and
        /// deserialises the reply. Open uses only the access_token of the result.
        /// </summary>
        private Auth GetAccessToken()
        {
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            parameters.Add("client_id", context.api_user);
            parameters.Add("client_secret", context.api_password);

            string url = GetCommandUrl("auth");
            string raw_response = client.PostCommand(url, parameters, null, false);

            return REST.Unserialize<Auth>(raw_response);
        }

        /// <summary>
        /// Shared serialiser for request bodies. It is public and static, so callers can build JSON
        /// in the same way without an instance.
        /// </summary>
        public static string ObjectToJSON(Object o)
        {
            return REST.Serialize(o);
        }

        /// <summary>
        /// Joins the trimmed base, the fixed path and the trimmed command. For example, a base of
        /// "B/" and a command of "/orders/" give "B/webapi/rest/orders"; doubled slashes at either
        /// edge are removed.
        /// </summary>
        private string GetCommandUrl(string command)
        {
            return String.Format("{0}{1}{2}", context.endpointUrl.TrimEnd('/'), endpoint_dir, command.Trim('/'));
        }
        /// <summary>
        /// Reads every attribute group. current starts at 0 and max at 1, so page 1 is always
        /// requested; after each reply, max becomes the page count the server reports. A reply with
        /// pages = 3 leads to requests for pages 1, 2 and 3, and pages = 0 ends the loop after page
        /// 1. The readers below repeat this loop with other endpoints and types.
        /// </summary>
        public IEnumerable<ShoperREST.Shoper.Types.AttributeGroups.List> GetAttributeGroups()
        {
            List<ShoperREST.Shoper.Types.AttributeGroups.List> result = new List<ShoperREST.Shoper.Types.AttributeGroups.List>();
            int current = 0;
            int max = 1;
            int limit = 50;

            while (current < max)
            {
                current++;

                string url = GetCommandUrl("attribute-groups");
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("limit", limit.ToString());
                parameters.Add("page", current.ToString());
                string raw_response = client.GetCommand(url, parameters);
                ShoperREST.Shoper.Types.AttributeGroups.AttributeGroupsList response_object = REST.Unserialize<ShoperREST.Shoper.Types.AttributeGroups.AttributeGroupsList>(raw_response);
                // A reply whose list is null makes AddRange throw ArgumentNullException, so a body
                // without the expected list stops the whole read.
                result.AddRange(response_object.list);
                max = response_object.pages;
            }

            return result;
        }

        /// <summary>
        /// Same paged loop over the languages endpoint. The result is not cached.
        /// </summary>
        public IEnumerable<ShoperREST.Shoper.Types.Languages.List> GetLanguages()
        {
            List<ShoperREST.Shoper.Types.Languages.List> result = new List<ShoperREST.Shoper.Types.Languages.List>();
            int current = 0;
            int max = 1;
            int limit = 50;

            while (current < max)
            {
                current++;

                string url = GetCommandUrl("languages");
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("limit", limit.ToString());
                parameters.Add("page", current.ToString());
                string raw_response = client.GetCommand(url, parameters);
                ShoperREST.Shoper.Types.Languages.LanguagesList response_object = REST.Unserialize<ShoperREST.Shoper.Types.Languages.LanguagesList>(raw_response);
                result.AddRange(response_object.list);
                max = response_object.pages;
            }

            return result;
        }

        /// <summary>
        /// Inserts one group and returns its new id, read by parsing the whole response body as an
        /// integer. A non-numeric body makes Convert.ToInt32 throw FormatException.
        /// </summary>
        public int CreateAttributeGroup(ShoperREST.Shoper.Types.AttributeGroups.List field)
        {
            string url = GetCommandUrl("attribute-groups/insert");
            return Convert.ToInt32(client.PostCommand(url, null, ObjectToJSON(field)));
        }

        /// <summary>
        /// Same insert pattern for one attribute: the object is posted as JSON and the id is parsed
        /// from the raw body.
        /// </summary>
        public int CreateAttribute(ShoperREST.Shoper.Types.Attributes.List field)
        {
            string url = GetCommandUrl("attributes/insert");
            return Convert.ToInt32(client.PostCommand(url, null, ObjectToJSON(field)));
        }

        /// <summary>
        /// Returns at most limit orders, newest first by order_id, limited to the given statuses. A
        /// null or empty status list adds no filter, so orders of every status are read. The page
        /// count comes from a separate probe request made with the same filter and page size.
        /// </summary>
        public IEnumerable<ShoperREST.Shoper.Types.Orders.List> GetOrderList(IEnumerable<int> orderStatusIds, int limit)
        {
            List<ShoperREST.Shoper.Types.Orders.List> result = new List<ShoperREST.Shoper.Types.Orders.List>();
            int page_size = 50;
            // Example: 120 matching orders at 50 per page give max = 3, so pages 3, 2 and 1 are
            // requested in that order. With limit 60, the loop stops after pages 3 and 2, which
            // hold 20 + 50 = 70 rows.
            int max = GetOrderPagesCount(orderStatusIds, page_size);
            // Pages are read from the last one down to page 1, so the newest orders are collected
            // first and the loop can stop once limit is reached.
            for (int current = max; current >= 1; current--)
            {
                string url = GetCommandUrl("orders");
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                if (orderStatusIds?.Any() ?? false)
                {
                    // The doubled braces are escapes for String.Format. Status ids 2 and 7 give
                    // {"status_id":{"IN":[2, 7]}}.
                    parameters.Add("filters", String.Format("{{\"status_id\":{{\"IN\":[{0}]}}}}", String.Join(", ", orderStatusIds)));
                }
                parameters.Add("limit", page_size.ToString());
                parameters.Add("page", current.ToString());

                string raw_response = client.GetCommand(url, parameters);
                ShoperREST.Shoper.Types.Orders.OrdersList response_object = REST.Unserialize<ShoperREST.Shoper.Types.Orders.OrdersList>(raw_response);
                result.AddRange(response_object.list);
                max = response_object.pages;

                // With a limit of 0 or below, this test never breaks, so every page is read.
                if (result.Count >= limit && limit > 0)
                {
                    break;
                }
            }
            // Distinct runs first, so a duplicate across pages does not use up a slot of limit, and
            // the sort before the cut keeps the newest; with limit 0 or less every order is returned.
            return result.Distinct().OrderByDescending(o => o.order_id).Take(limit > 0 ? limit : result.Count);
        }
        /// <summary>
        /// Sends a probe with page 0 and returns only the pages value of the reply; its rows are
        /// discarded. It uses the same filter text and page size as GetOrderList, so that the count
        /// matches the pages read there.
        /// </summary>
        private int GetOrderPagesCount(IEnumerable<int> orderStatusIds, int page_size)
        {
            string url = GetCommandUrl("orders");
            Dictionary<string, string> parameters = new Dictionary<string, string>();
            if (orderStatusIds?.Any() ?? false)
            {
                parameters.Add("filters", String.Format("{{\"status_id\":{{\"IN\":[{0}]}}}}", String.Join(", ", orderStatusIds)));
            }
            parameters.Add("limit", page_size.ToString());
            parameters.Add("page", "0");

            string raw_response = client.GetCommand(url, parameters);
            ShoperREST.Shoper.Types.Orders.OrdersList response_object = REST.Unserialize<ShoperREST.Shoper.Types.Orders.OrdersList>(raw_response);
            return response_object.pages;
        }

        /// <summary>
        /// Loads the given orders with one filtered, paged query and, unless skip_positions is set,
        /// attaches their product lines. Every id must be found: if any is missing,
        /// KeyNotFoundException lists them and no positions are loaded. An empty id list returns an
        /// empty list without sending a request.
        /// </summary>
        public IEnumerable<ShoperREST.Shoper.Types.Orders.List> GetOrdersById(IEnumerable<long> order_ids, bool skip_positions = false)
        {
            List<ShoperREST.Shoper.Types.Orders.List> result = new List<ShoperREST.Shoper.Types.Orders.List>();
            if (!order_ids.Any())
            {
                return result;
            }

            int current = 0;
            int max = 1;
            int limit = 50;

            while (current < max)
            {
                current++;

                string url = GetCommandUrl("orders");
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                // All ids go into one filter string. Unlike GetProductsById, this method does not
                // split them into chunks, so the request grows with the number of ids.
                parameters.Add("filters", String.Format("{{\"order_id\":{{\"IN\":[{0}]}}}}", String.Join(", ", order_ids)));
                parameters.Add("limit", limit.ToString());
                parameters.Add("page", current.ToString());
                string raw_response = client.GetCommand(url, parameters);
                ShoperREST.Shoper.Types.Orders.OrdersList response_object = REST.Unserialize<ShoperREST.Shoper.Types.Orders.OrdersList>(raw_response);
                result.AddRange(response_object.list);
                max = response_object.pages;
            }

            // Except treats the ids as a set, so an id given twice is reported at most once.
            // Example: ids 10, 11 and 12, with 11 absent from the replies, throw with a message
            // ending in 11.
            IEnumerable<long> missing_ids = order_ids.Except(result.Select(r => r.order_id));
            if (missing_ids.Any())
            {
                throw new KeyNotFoundException("Nie znaleziono zamówień o ID: " + String.Join(", ", missing_ids));
            }

            if (!skip_positions)
            {
                // Positions are loaded only after the missing-id check passes. Each order returned
                // from here therefore has its positions array set, even if it is empty.
                GetOrdersPositions(ref result);
            }
            return result;
        }

        /// <summary>
        /// Fetches the product lines of all given orders with one paged order-products query
        /// filtered on their distinct ids. It then gives each order the lines whose order_id
        /// matches. Only the items of the list are changed; the list reference stays the same. An
        /// order with no lines gets an empty array.
        /// </summary>
        private void GetOrdersPositions(ref List<ShoperREST.Shoper.Types.Orders.List> orders)
        {
            int current = 0;
            int max = 1;
            int limit = 50;
            // Distinct keeps repeated ids out of the filter. The query is deferred, so it runs
            // again each time the filter string is built.
            IEnumerable<long> order_ids = orders.Select(o => o.order_id).Distinct();
            List<ShoperREST.Shoper.Types.OrderPositions.List> positions = new List<ShoperREST.Shoper.Types.OrderPositions.List>();

            while (current < max)
            {
                current++;

                string url = GetCommandUrl("order-products");
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("filters", String.Format("{{\"order_id\":{{\"IN\":[{0}]}}}}", String.Join(", ", order_ids)));
                parameters.Add("limit", limit.ToString());
                parameters.Add("page", current.ToString());
                string raw_response = client.GetCommand(url, parameters);
                ShoperREST.Shoper.Types.OrderPositions response_object = REST.Unserialize<ShoperREST.Shoper.Types.OrderPositions>(raw_response);
                positions.AddRange(response_object.list);
                max = response_object.pages;
            }

            // Each order scans the full line list, so the cost grows as orders times lines. For
            // example, 200 orders with 1,000 lines mean 200,000 comparisons.
            foreach (ShoperREST.Shoper.Types.Orders.List order in orders)
            {
                order.positions = positions.Where(i => i.order_id == order.order_id).ToArray();
            }

        }

        /// <summary>
        /// Paged read of all order statuses. The OrderStatuses accessor calls it once and keeps the
        /// result as id/name pairs.
        /// </summary>
        public IEnumerable<ShoperREST.Shoper.Types.Statuses.List> GetOrderStatuses()
        {
            List<ShoperREST.Shoper.Types.Statuses.List> result = new List<ShoperREST.Shoper.Types.Statuses.List>();
            int current = 0;
            int max = 1;
            int limit = 50;

            while (current < max)
            {
                current++;

                string url = GetCommandUrl("statuses");
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("limit", limit.ToString());
                parameters.Add("page", current.ToString());
                string raw_response = client.GetCommand(url, parameters);
                ShoperREST.Shoper.Types.Statuses.StatusesList response_object = REST.Unserialize<ShoperREST.Shoper.Types.Statuses.StatusesList>(raw_response);
                result.AddRange(response_object.list);
                max = response_object.pages;
            }

            return result;
        }

        /// <summary>
        /// Paged read of the store's currencies. The Currencies accessor calls it once and caches
        /// id/name pairs.
        /// </summary>
        public IEnumerable<ShoperREST.Shoper.Types.Currencies.List> GetCurrencies()
        {
            List<ShoperREST.Shoper.Types.Currencies.List> result = new List<ShoperREST.Shoper.Types.Currencies.List>();
            int current = 0;
            int max = 1;
            int limit = 50;

            while (current < max)
            {
                current++;

                string url = GetCommandUrl("currencies");
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("limit", limit.ToString());
                parameters.Add("page", current.ToString());
                string raw_response = client.GetCommand(url, parameters);
                ShoperREST.Shoper.Types.Currencies.CurrenciesList response_object = REST.Unserialize<ShoperREST.Shoper.Types.Currencies.CurrenciesList>(raw_response);
                result.AddRange(response_object.list);
                max = response_object.pages;
            }

            return result;
        }

        /// <summary>
        /// Paged read of payment methods. Nothing here caches the result, so each call sends its
        /// requests again.
        /// </summary>
        public IEnumerable<ShoperREST.Shoper.Types.Payments.List> GetPaymentMethods()
        {
            List<ShoperREST.Shoper.Types.Payments.List> result = new List<ShoperREST.Shoper.Types.Payments.List>();
            int current = 0;
            int max = 1;
            int limit = 50;

            while (current < max)
            {
                current++;

                string url = GetCommandUrl("payments");
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("limit", limit.ToString());
                parameters.Add("page", current.ToString());
                string raw_response = client.GetCommand(url, parameters);
                ShoperREST.Shoper.Types.Payments.PaymentsList response_object = REST.Unserialize<ShoperREST.Shoper.Types.Payments.PaymentsList>(raw_response);
                result.AddRange(response_object.list);
                max = response_object.pages;
            }

            return result;
        }

        /// <summary>
        /// Reads the whole catalogue, 50 products per request. A store that reports 25 pages costs
        /// 25 requests, and the full list is held in memory before the method returns.
        /// </summary>
        public IEnumerable<ShoperREST.Shoper.Types.Products.List> GetProductList()
        {
            List<ShoperREST.Shoper.Types.Products.List> result = new List<ShoperREST.Shoper.Types.Products.List>();
            int current = 0;
            int max = 1;
            int limit = 50;

            while (current < max)
            {
                current++;

                string url = GetCommandUrl("products");
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("limit", limit.ToString());
                parameters.Add("page", current.ToString());
                string raw_response = client.GetCommand(url, parameters);
                ShoperREST.Shoper.Types.Products.ProductList response_object = REST.Unserialize<ShoperREST.Shoper.Types.Products.ProductList>(raw_response);
                result.AddRange(response_object.list);
                max = response_object.pages;
            }

            return result;
        }
        /// <summary>
        /// Splits the ids into groups of 100 so each filter string stays bounded. Each group is
        /// resolved by _GetProductsById, and the results are joined in group order.
        /// </summary>
        public IEnumerable<ShoperREST.Shoper.Types.Products.List> GetProductsById(IEnumerable<int> product_ids)
        {
            List<ShoperREST.Shoper.Types.Products.List> result = new List<ShoperREST.Shoper.Types.Products.List>();

            int chunkSize = 100;

            // The decimal division keeps the remainder that integer division would drop. For
            // example, 250 ids give Ceiling(2.5) = 3 chunks of 100, 100 and 50. An empty list
            // gives 0 chunks and sends no request.
            int chunks = (int)Math.Ceiling((decimal)product_ids.Count() / (decimal)chunkSize);
            for (int i = 0; i < chunks; i++)
            {
                IEnumerable<int> current_chunk_ids = product_ids.Skip(i * chunkSize).Take(chunkSize);
                // If any id of a chunk is missing, that chunk throws. Products already gathered
                // from earlier chunks are then discarded along with the exception.
                result.AddRange(_GetProductsById(current_chunk_ids));
            }

            return result;
        }
        /// <summary>
        /// Resolves one chunk with a paged product query filtered on product_id. Every id must come
        /// back, or KeyNotFoundException lists the missing ones; an empty chunk returns at once.
        /// </summary>
        private IEnumerable<ShoperREST.Shoper.Types.Products.List> _GetProductsById(IEnumerable<int> product_ids)
        {
            List<ShoperREST.Shoper.Types.Products.List> result = new List<ShoperREST.Shoper.Types.Products.List>();
            if (!product_ids.Any())
            {
                return result;
            }

            int current = 0;
            int max = 1;
            int limit = 50;

            while (current < max)
            {
                current++;

                string url = GetCommandUrl("products");
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("limit", limit.ToString());
                parameters.Add("page", current.ToString());
                parameters.Add("filters", String.Format("{{\"product_id\":{{\"IN\":[{0}]}}}}", String.Join(", ", product_ids)));
                string raw_response = client.GetCommand(url, parameters);
                ShoperREST.Shoper.Types.Products.ProductList response_object = REST.Unserialize<ShoperREST.Shoper.Types.Products.ProductList>(raw_response);
                result.AddRange(response_object.list);
                max = response_object.pages;
            }

            // Except is a set comparison, so a repeated id is named at most once in the message.
            IEnumerable<int> missing_ids = product_ids.Except(result.Select(r => r.product_id));
            if (missing_ids.Any())
            {
                throw new KeyNotFoundException("Nie znaleziono produktów o ID: " + String.Join(", ", missing_ids));
            }

            return result;
        }

        /// <summary>
        /// Finds products whose stock SKU or EAN is in product_codes, depending on
        /// context.productIdField. Unlike the id lookups, codes that are not found do not throw;
        /// they are returned through missing_ids. Found codes are matched case-sensitively against
        /// the code or ean of the returned products.
        /// </summary>
        public IEnumerable<ShoperREST.Shoper.Types.Products.List> GetProductsByCode(IEnumerable<string> product_codes, out IEnumerable<string> missing_ids)
        {
            List<ShoperREST.Shoper.Types.Products.List> result = new List<ShoperREST.Shoper.Types.Products.List>();
            // Set before the early return because an out parameter must be assigned on every path.
            // Empty input gives an empty result and an empty missing list.
            missing_ids = new string[] {};
            if (!product_codes.Any())
            {
                return result;
            }

            int current = 0;
            int max = 1;
            int limit = 50;

            while (current < max)
            {
                current++;

                string url = GetCommandUrl("products");
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("limit", limit.ToString());
                parameters.Add("page", current.ToString());

                if(context.productIdField == Context.ProductIdField.SKU)
                {
                    // SerializeObject writes the codes as a quoted and escaped JSON array, which
                    // text values need and the numeric String.Join filters do not. Codes A1 and B2
                    // give {"stock.code":{"IN":["A1","B2"]}}.
                    parameters.Add("filters", @"{""stock.code"":{""IN"":" + JsonConvert.SerializeObject(product_codes.Select(p => p)) + "}}");
                } else if (context.productIdField == Context.ProductIdField.EAN)
                {
                    parameters.Add("filters", @"{""stock.ean"":{""IN"":" + JsonConvert.SerializeObject(product_codes.Select(p => p)) + "}}");
                } else
                {
                    // Any other identifier mode stops the lookup before a request is sent.
                    throw new NotImplementedException("Context.ProductIdField");
                }

                string raw_response = client.GetCommand(url, parameters);
                ShoperREST.Shoper.Types.Products.ProductList response_object = REST.Unserialize<ShoperREST.Shoper.Types.Products.ProductList>(raw_response);
                result.AddRange(response_object.list);
                max = response_object.pages;
            }

            // This query is deferred: the comparison runs when the caller enumerates missing_ids,
            // and again on every enumeration. A product whose code or ean is null matches no
            // requested code.
            missing_ids = product_codes.Except(result.Select(r => context.productIdField == Context.ProductIdField.SKU ? r.code : r.ean));

            return result;
        }

        /// <summary>
        /// Paged read of every stock row in the store, including variant rows. No filter is
        /// applied.
        /// </summary>
        public IEnumerable<ShoperREST.Shoper.Types.ProductStocks.List> GetStockList()
        {
            List<ShoperREST.Shoper.Types.ProductStocks.List> result = new List<ShoperREST.Shoper.Types.ProductStocks.List>();
            int current = 0;
            int max = 1;
            int limit = 50;

            while (current < max)
            {
                current++;

                string url = GetCommandUrl("product-stocks");
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("limit", limit.ToString());
                parameters.Add("page", current.ToString());

                string raw_response = client.GetCommand(url, parameters);
                // An empty options value is rewritten from an empty JSON array to an empty JSON
                // object before deserialising. The match is exact text, so a reply with spaces
                // around the colon is left unchanged.
                raw_response = raw_response.Replace(@"""options"":[]", @"""options"":{}");
                ShoperREST.Shoper.Types.ProductStocks.ProductStocksList response_object = REST.Unserialize<ShoperREST.Shoper.Types.ProductStocks.ProductStocksList>(raw_response);
                result.AddRange(response_object.list);
                max = response_object.pages;
            }

            return result;
        }

        /// <summary>
        /// Paged read of stock rows filtered on stock_id. Ids that are not found are simply absent
        /// from the result; nothing is thrown for them.
        /// </summary>
        public IEnumerable<ShoperREST.Shoper.Types.ProductStocks.List> GetStocksById(IEnumerable<long> stock_ids)
        {
            List<ShoperREST.Shoper.Types.ProductStocks.List> result = new List<ShoperREST.Shoper.Types.ProductStocks.List>();
            int current = 0;
            int max = 1;
            int limit = 50;

            while (current < max)
            {
                current++;

                string url = GetCommandUrl("product-stocks");
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("limit", limit.ToString());
                parameters.Add("page", current.ToString());
                parameters.Add("filters", String.Format("{{\"stock_id\":{{\"IN\":[{0}]}}}}", String.Join(", ", stock_ids)));

                string raw_response = client.GetCommand(url, parameters);
                raw_response = raw_response.Replace(@"""options"":[]", @"""options"":{}");
                ShoperREST.Shoper.Types.ProductStocks.ProductStocksList response_object = REST.Unserialize<ShoperREST.Shoper.Types.ProductStocks.ProductStocksList>(raw_response);
                result.AddRange(response_object.list);
                max = response_object.pages;
            }

            return result;
        }

        /// <summary>
        /// Maps SKU or EAN codes to stock rows. Codes are sent in groups of
        /// context.page_codes_size, and each group is read page by page. Rows without the chosen
        /// identifier are dropped. Codes with no matching row are returned through missing_codes.
        /// </summary>
        public IEnumerable<StockProductCodeMapping> GetStocksByCodes(IEnumerable<string> codes, out IEnumerable<string> missing_codes)
        {
            List<StockProductCodeMapping> result = new List<StockProductCodeMapping>();
            missing_codes = new string[] { };

            // Example: 120 codes with a page size of 50 give Ceiling(2.4) = 3 groups of 50, 50 and
            // 20. A page size of 0 makes the decimal division throw DivideByZeroException before
            // any request.
            int pages = (int)Math.Ceiling((decimal)codes.Count() / (decimal)context.page_codes_size);
            for (int c = 0; c < pages; c++)
            {
                // Skip and Take walk codes from the start for every group, so a deferred input
                // sequence is evaluated again each time.
                IEnumerable<string> current_codes = codes.Skip(c * context.page_codes_size).Take(context.page_codes_size);

                int current = 0;
                int max = 1;
                int limit = 50;


                while (current < max)
                {
                    current++;

                    string url = GetCommandUrl("product-stocks");
                    Dictionary<string, string> parameters = new Dictionary<string, string>();
                    parameters.Add("limit", limit.ToString());
                    parameters.Add("page", current.ToString());

                    if (context.productIdField == Context.ProductIdField.SKU)
                    {
                        // Here the filter uses plain code and ean, not the stock. prefix used by
                        // GetProductsByCode, because this query goes to the stock endpoint itself.
                        parameters.Add("filters", @"{""code"":{""IN"":" + JsonConvert.SerializeObject(current_codes.Select(p => p)) + "}}");
                    }
                    else if (context.productIdField == Context.ProductIdField.EAN)
                    {
                        parameters.Add("filters", @"{""ean"":{""IN"":" + JsonConvert.SerializeObject(current_codes.Select(p => p)) + "}}");
                    }
                    else
                    {
                        throw new NotImplementedException("Context.ProductIdField");
                    }

                    string raw_response = client.GetCommand(url, parameters);
                    raw_response = raw_response.Replace(@"""options"":[]", @"""options"":{}");
                    ShoperREST.Shoper.Types.ProductStocks.ProductStocksList response_object = REST.Unserialize<ShoperREST.Shoper.Types.ProductStocks.ProductStocksList>(raw_response);

                    foreach (ShoperREST.Shoper.Types.ProductStocks.List r in response_object.list)
                    {
                        // Rows are skipped when the identifier in use is empty, so they never
                        // appear in the mapping and cannot mark a code as found.
                        if (context.productIdField == Context.ProductIdField.SKU && String.IsNullOrEmpty(r.code))
                        {
                            //brak SKU, pomijamy
                            continue;
                        }
                        if (context.productIdField == Context.ProductIdField.EAN && String.IsNullOrEmpty(r.ean))
                        {
                            //brak EAN, pomijamy
                            continue;
                        }

                        // is_variant is true only when the row has at least one option; null
                        // options count as false. The symbol is taken from the same field the
                        // filter used.
                        result.Add(new StockProductCodeMapping(r.stock_id, r.product_id, context.productIdField == Context.ProductIdField.SKU ? r.code : r.ean, r.options?.Any() ?? false));
                    }
                    max = response_object.pages;
                }
            }

            // Comparison here ignores case, unlike GetProductsByCode. A requested ab1 counts as
            // found when a row returns AB1.
            missing_codes = codes.Except(result.Select(r => r.symbol), StringComparer.OrdinalIgnoreCase); // * Ignore case

            return result;
        }

        /// <summary>
        /// One result row of GetStocksByCodes: the stock row id, its product id, the identifier
        /// value used for matching, and whether the row carries options.
        /// </summary>
        public class StockProductCodeMapping
        {
            public StockProductCodeMapping(int stock_id, int product_id, string symbol, bool is_variant)
            {
                this.stock_id = stock_id;
                this.product_id = product_id;
                this.symbol = symbol;
                this.is_variant = is_variant;
            }

            public int stock_id { get; set; }
            public int product_id { get; set; }
            public string symbol { get; set; }
            public bool is_variant { get; set; }
        }


        /// <summary>
        /// Paged read of all additional fields. The AdditionalFields accessor turns the result into
        /// the cached list that PrepareAdditionalFields extends.
        /// </summary>
        public IEnumerable<ShoperREST.Shoper.Types.AdditionalFields.List> GetAdditionalFields()
        {
            List<ShoperREST.Shoper.Types.AdditionalFields.List> result = new List<ShoperREST.Shoper.Types.AdditionalFields.List>();
            int current = 0;
            int max = 1;
            int limit = 50;

            while (current < max)
            {
                current++;

                string url = GetCommandUrl("additional-fields");
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("limit", limit.ToString());
                parameters.Add("page", current.ToString());
                string raw_response = client.GetCommand(url, parameters);
                ShoperREST.Shoper.Types.AdditionalFields.AdditionalFieldsList response_object = REST.Unserialize<ShoperREST.Shoper.Types.AdditionalFields.AdditionalFieldsList>(raw_response);
                result.AddRange(response_object.list);
                max = response_object.pages;
            }

            return result;
        }

        /// <summary>
        /// Builds, without sending it, a PUT for one stock row that includes only the parts whose
        /// flags are set. It returns null when no flag adds a parameter, so callers must skip null
        /// before batching. An exception is thrown for a disabled product whose configured inactive
        /// status is not above zero.
        /// </summary>
        public BulkCommand UpdateStock(int stock_id, Broker.BrokerTypes.Product product, bool update_quantity, bool update_price, bool update_weight, bool update_ean, bool update_status)
        {
            BulkCommand command = null;
            Dictionary<string, Object> parameters = new Dictionary<string, object>();
            if (update_price)
            {
                // F2 uses the current culture, so a culture with a decimal comma would write
                // 12,50; the replacement turns this into 12.50.
                parameters.Add("price", String.Format("{0:F2}", product.Price.price_gross).Replace(',', '.'));
                parameters.Add("price_type", "1"); //stała cena brutto

                // These prices are null unless a price mark is configured and the product carries
                // a matching individual price, so their keys are added only when a value exists.
                decimal? wholesale = GetExtendedPrice(product, ExtendedPriceType.Wholesale);
                decimal? special = GetExtendedPrice(product, ExtendedPriceType.Special);
                if (wholesale.HasValue)
                {
                    parameters["price_wholesale"] = String.Format("{0:F2}", wholesale).Replace(',', '.');
                    parameters["price_type_wholesale"] = "1"; //stała cena brutto
                }
                if (special.HasValue)
                {
                    parameters["price_special"] = String.Format("{0:F2}", special).Replace(',', '.');
                    parameters["price_type_special"] = "1"; //stała cena brutto
                }
            }

            if (update_ean)
            {
                parameters["ean"] = product.ean;
            }

            if (update_status)
            {
                // For an enabled product the value is null; the comparison below is false for
                // null, so null is sent as availability_id. For a disabled product, the configured
                // inactive id must be above zero.
                int? shoper_product_status = product.enabled ? default(int?) : context.ProductStatus_Inactive;
                if (shoper_product_status <= 0)
                {
                    throw new Exception("Nie określono statusu aktywności produktu. Sprawdź konfigurację programu.");
                }

                parameters["availability_id"] = shoper_product_status;
            }

            if (update_weight)
            {
                parameters["weight"] = String.Format("{0:F2}", product.weight).Replace(',', '.');
                parameters["weight_type"] = "1";
            }

            if (update_quantity)
            {

                //https://developers.shoper.pl/developers/api/resources/stocks
                //"Podaj magazyny w ilości magazynów posiadanych w sklepie wraz z flagami czy kontrolować dany stan magazynowy w podanym magazynie. Uwaga: każda zmiana ilości powoduje utworzenie operacji magazynowej typu zmiana salda."   
                if (context.additionalWarehousesConfiguration?.Ready() ?? false)
                {
                    // Target warehouse id mapped to quantity. Each availability pair is read as a
                    // source warehouse id and its quantity text, and only sources listed in
                    // warehouse_mapping are kept.
                    Dictionary<int, decimal> warehouses = new Dictionary<int, decimal>();
                    if (product.ProductAviability != null)
                    {

                        foreach (IdNamePair av in product.ProductAviability)
                        {
                            if (context.additionalWarehousesConfiguration.warehouse_mapping.ContainsKey(av.id))
                            {
                                // The quantity text is parsed with the current culture. If two
                                // source ids map to the same target, the later pair overwrites the
                                // earlier one.
                                warehouses[context.additionalWarehousesConfiguration.warehouse_mapping[av.id]] = Convert.ToDecimal(av.name);
                            }
                        }
                    }

                    if (warehouses.Keys.Count > 0)
                    {
                        // If no pair is mapped, no quantity key is added at all, so stock levels
                        // stay unchanged in this mode.
                        parameters.Add("warehouses", warehouses);
                    }

                }
                else
                {
                    //https://developers.shoper.pl/developers/api/resources/stocks/update
                    //Podaj magazyny w ilości magazynów posiadanych w sklepie wraz z flagami czy kontrolować dany stan magazynowy w podanym magazynie. Uwaga: każda zmiana ilości powoduje utworzenie operacji magazynowej typu zmiana salda 
                    parameters.Add("stock", String.Format("{0:F0}", product.quantity).Replace(',', '.'));
                }
            }

            // Only a non-empty parameter set produces a command, which keeps empty PUTs out of a
            // bulk batch.
            if (parameters.Any())
            {
                command = new BulkCommand(BulkCommand.Method.PUT, String.Format("product-stocks/{0}", stock_id), parameters);
            }

            return command;
        }

        /// <summary>
        /// Builds a PUT that changes only the gross price of one stock row, formatted to two
        /// decimals with a dot. It always returns a command and sends nothing.
        /// </summary>
        public BulkCommand UpdateStockPrice(long stock_id, decimal price)
        {
            BulkCommand command = null;
            Dictionary<string, Object> parameters = new Dictionary<string, object>();
            parameters.Add("price", String.Format("{0:F2}", price).Replace(',', '.'));
            parameters.Add("price_type", "1"); //stała cena brutto

            command = new BulkCommand(BulkCommand.Method.PUT, String.Format("product-stocks/{0}", stock_id), parameters);
            return command;

        }

        /// <summary>
        /// Sends 1 to 25 prepared commands in one bulk request and returns the parsed reply. Both
        /// limits are checked before anything is sent, and an exception is thrown outside that
        /// range.
        /// </summary>
        public ShoperREST.Shoper.Types.BulkResult ExecuteBulk(IEnumerable<BulkCommand> commands)
        {

            // A deferred sequence is enumerated once for Count, once for Any and once for ToArray,
            // so it should be a materialised collection.
            if (commands.Count() > 25)
            {
                throw new Exception("Too many commands in bulk call");
            }
            if (!commands.Any())
            {
                throw new Exception("No commands given");
            }
            string url = GetCommandUrl("bulk");
            string raw_response = null;
            try
            {
                raw_response = client.PostCommand(url, null, REST.Serialize(commands.ToArray()));
            }
            catch(REST.ShoperException e)
            {
                //for debug purpouses
                throw e;
            }
            // The reply is parsed with JsonConvert directly, not with the REST wrapper's
            // Unserialize used elsewhere.
            return JsonConvert.DeserializeObject<BulkResult>(raw_response);
        }

        /// <summary>
        /// Builds a PUT for a product with only the selected fields. Image replacement is
        /// different: it is carried out at once, during this call, not through the returned
        /// command. The result is null when only images, or nothing, were selected. A product VAT
        /// rate that the store does not have throws before any command is built.
        /// </summary>
        public BulkCommand UpdateProduct(int product_id, Broker.BrokerTypes.Product product, bool update_name, bool update_desc, bool update_short_desc, bool update_images, bool update_price, bool update_categories, Dictionary<string, Object> attributes)
        {
            BulkCommand command=null;
            dynamic put = new ExpandoObject();
            // metoda nadpisuje dany produkt, trzeba zebrać wszystkie dane i przekazać jeszcze raz do serwera
            if ((update_name || update_desc || update_short_desc || update_price || update_categories || attributes != null))
            {
                if (update_name || update_desc || update_short_desc)
                {
                    Dictionary<string, dynamic> translations = new Dictionary<string, dynamic>();

                    // Texts are keyed by the default language code, so other languages are not
                    // included in this PUT.
                    translations[context.default_lang] = new ExpandoObject();
                    if (update_name)
                    {
                        translations[context.default_lang].name = product.name;
                    }
                    if (update_desc)
                    {
                        translations[context.default_lang].description = product.description;
                    }
                    if (update_short_desc)
                    {
                        translations[context.default_lang].short_description = product.short_description;
                    }
                    put.translations = translations;
                }

                if (update_price)
                {
                    // The rate must match exactly. A product rate of 23 finds only a store rate
                    // whose value is 23, and the first read of TaxRates fetches the store's rates.
                    // Here, update_price sets only tax_id; the price itself is changed through
                    // UpdateStock.
                    Broker.BrokerTypes.TaxRate rate = TaxRates.Where(t => t.rate == product.Price.vat_rate).FirstOrDefault();
                    if (rate == null)
                    {
                        throw new Exception(String.Format("W sklepie nie istnieje stawka VAT '{0}%'", product.Price.vat_rate));
                    }
                    put.tax_id = rate.id;
                }

                if (update_categories)
                {

                    if ((product.categories != null) && product.categories.Any())
                    {
                        // The highest category id becomes the main category, and all ids are sent
                        // as the full list. Categories 4, 17 and 9 give category_id 17.
                        put.category_id = product.categories.Max();
                        put.categories = product.categories.ToArray();
                    }
                    else
                    {
                        // Without categories, only the main category is set, to the store's first
                        // top-level category or to 1.
                        put.category_id = default_category_id;
                    }
                }


                if (attributes != null)
                {
                    put.attributes = attributes;
                }

                if (!String.IsNullOrEmpty(product.ExtendedProperties_Json))
                {
                    try
                    {
                        // If the JSON holds a man_code key, its value is sent as
                        // additional_producer. A parse failure is caught and ignored, and the rest
                        // of the command is still built.
                        JObject typed_properties = JsonConvert.DeserializeObject<JObject>(product.ExtendedProperties_Json);
                        if (typed_properties?.ContainsKey("man_code") ?? false)
                        {
                            put.additional_producer = ((Object)typed_properties["man_code"]).ToString();
                        }
                    }
                    catch
                    {

                    }
                }

                // The command is built only when at least one non-image field was selected.
                command = new BulkCommand(BulkCommand.Method.PUT, String.Format("products/{0}", product_id), put);
            }


            if (update_images)
            {
                if (product.images != null)
                {
                    // Every current image of the product is deleted through direct DELETE calls
                    // before the new ones are uploaded.
                    IEnumerable<ShoperREST.Shoper.Types.ProductImages.ProductList.List> images = GetProductImages(product_id);
                    foreach (ShoperREST.Shoper.Types.ProductImages.ProductList.List image in images)
                    {
                        string url = GetCommandUrl(String.Format("product-images/{0}", image.gfx_id));
                        client.DeleteCommand(url);
                    }
                    // The images were deleted above, so an image that could not be sent fails the update.
                    if (UploadProductImages(product, product_id) < product.images.Count())
                        throw new Exception("Nie udało się wysłać wszystkich zdjęć produktu");
                }
            }

            return command;
        }

        /// <summary>
        /// Builds a PUT on the product itself that sets only the nested stock.stock quantity. It
        /// does not touch individual stock rows.
        /// </summary>
        public BulkCommand UpdateMainProductQuantity(int product_id, decimal quantity)
        {
            BulkCommand command = null;
            dynamic put = new ExpandoObject();
            put.stock = new ExpandoObject();
            put.stock.stock = quantity;

            command = new BulkCommand(BulkCommand.Method.PUT, String.Format("products/{0}", product_id), put);
            return command;
        }
        /// <summary>
        /// Paged read of one product's images, filtered with an IN list holding that single id.
        /// </summary>
        public IEnumerable<ShoperREST.Shoper.Types.ProductImages.ProductList.List> GetProductImages(long product_id)
        {
            List<ShoperREST.Shoper.Types.ProductImages.ProductList.List> result = new List<ShoperREST.Shoper.Types.ProductImages.ProductList.List>();
            int current = 0;
            int max = 1;
            int limit = 50;

            while (current < max)
            {
                current++;

                string url = GetCommandUrl("product-images");
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("limit", limit.ToString());
                parameters.Add("page", current.ToString());
                parameters.Add("filters", String.Format("{{\"product_id\":{{\"IN\":[{0}]}}}}", product_id));
                string raw_response = client.GetCommand(url, parameters);
                ShoperREST.Shoper.Types.ProductImages.ProductList response_object = REST.Unserialize<ShoperREST.Shoper.Types.ProductImages.ProductList>(raw_response);
                result.AddRange(response_object.list);
                max = response_object.pages;
            }

            return result;
        }

        /// <summary>
        /// Replaces an attribute's option list with a direct PUT of {"options":[...]}. The response
        /// body is not examined.
        /// </summary>
        public void PatchAttributeOptions(int attribute_id, IEnumerable<string> options)
        {
            Dictionary<string, Object> querry = new Dictionary<string, object>();
            querry["options"] = options;
            string url = GetCommandUrl("attributes/" + attribute_id.ToString());
            string raw_ressponse = client.PutCommand(url, null,JsonConvert.SerializeObject(querry));
        }
        /// <summary>
        /// Inserts one additional field and returns its new id, parsed from the raw response body.
        /// A non-numeric body makes Convert.ToInt32 throw FormatException.
        /// </summary>
        public int AddAdditionalField(ShoperREST.Shoper.Types.AdditionalFields.List field)
        {
            string url = GetCommandUrl("additional-fields/insert");
            return Convert.ToInt32(client.PostCommand(url, null, ObjectToJSON(field)));
        }

        /// <summary>
        /// Paged read of shipping methods, used only through the ShippingMethods accessor.
        /// </summary>
        private IEnumerable<ShoperREST.Shoper.Types.ShippingMethods.List> GetShippingMethods()
        {
            List<ShoperREST.Shoper.Types.ShippingMethods.List> result = new List<ShoperREST.Shoper.Types.ShippingMethods.List>();
            int current = 0;
            int max = 1;
            int limit = 50;

            while (current < max)
            {
                current++;

                string url = GetCommandUrl("shippings");
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("limit", limit.ToString());
                parameters.Add("page", current.ToString());
                string raw_response = client.GetCommand(url, parameters);
                ShoperREST.Shoper.Types.ShippingMethods response_object = REST.Unserialize<ShoperREST.Shoper.Types.ShippingMethods>(raw_response);
                result.AddRange(response_object.list);
                max = response_object.pages;
            }

            return result;
        }

        /// <summary>
        /// Builds, without sending it, a POST that creates a product with its texts, codes,
        /// categories, tax, attributes and main stock row. symbol must not be null, because its
        /// Length is read. A VAT rate the store does not have throws.
        /// </summary>
        public BulkCommand CreateProduct(Broker.BrokerTypes.Product product, Dictionary<string, Object> attributes)
        {
            Dictionary<string, Object> parameters = new Dictionary<string, object>();

            Dictionary<string, Object> translations = new Dictionary<string, object>();
            Dictionary<string, Object> translation = new Dictionary<string, Object>();

            translation["name"] = product.name;
            translation["description"] = product.description;
            translation["short_description"] = product.short_description;
            translations[context.default_lang] = translation;
            parameters["translations"] = translations;
            parameters["code"] = product.symbol;
            parameters["pkwiu"] = product.symbol;
            // The same symbol is sent as code and, cut to its first 20 characters, as pkwiu. A
            // 25-character symbol sends its first 20 characters as pkwiu.
            if(product.symbol.Length > 20)
            {
                parameters["pkwiu"] = product.symbol.Substring(0, 20);
            }
            if (!String.IsNullOrEmpty(product.ean))
            {
                parameters["ean"] = product.ean;
            }

            // This uses the same category rule as UpdateProduct: the highest id becomes the main
            // category, and the default category is used when the list is empty or null.
            if (product.categories?.Any() ?? false)
            {
                parameters["category_id"] = product.categories.Max();
                parameters["categories"] = product.categories.ToArray();
            }
            else
            {
                parameters["category_id"] = default_category_id;
            }

            if (!String.IsNullOrEmpty(product.ExtendedProperties_Json))
            {
                try
                {
                    JObject typed_properties = JsonConvert.DeserializeObject<JObject>(product.ExtendedProperties_Json);
                    if (typed_properties?.ContainsKey("man_code") ?? false)
                    {
                        parameters["additional_producer"] = ((Object)typed_properties["man_code"]).ToString();
                    }
                }
                catch
                {

                }
            }


            Broker.BrokerTypes.TaxRate rate = TaxRates.Where(t => t.rate == product.Price.vat_rate).FirstOrDefault();
            if (rate == null)
            {
                throw new Exception(String.Format("W sklepie nie istnieje stawka VAT '{0}%'", product.Price.vat_rate));
            }
            parameters["tax_id"] = rate.id;


            if(attributes != null)
            {
              parameters["attributes"] = attributes;
            };

            //https://developers.shoper.pl/developers/api/resources/products/add
            Dictionary<string, Object> stock = new Dictionary<string, object>();
            // The main stock row carries the gross price and quantity. In warehouse mode, quantity
            // is still set here and is also sent per mapped warehouse.
            stock["price"] = product.Price.price_gross;
            stock["stock"] = product.quantity;
            if (context.additionalWarehousesConfiguration?.Ready() ?? false)
            {
                //https://developers.shoper.pl/developers/api/resources/stocks
                //"Podaj magazyny w ilości magazynów posiadanych w sklepie wraz z flagami czy kontrolować dany stan magazynowy w podanym magazynie. Uwaga: każda zmiana ilości powoduje utworzenie operacji magazynowej typu zmiana salda."
                Dictionary<int, decimal> warehouses = new Dictionary<int, decimal>();
                if (product.ProductAviability != null)
                {
                    foreach (IdNamePair av in product.ProductAviability)
                    {
                        if (context.additionalWarehousesConfiguration.warehouse_mapping.ContainsKey(av.id))
                        {
                            // Each mapped source id becomes a target warehouse key, with its
                            // quantity parsed from the pair's name in the current culture; later
                            // pairs for the same target overwrite earlier ones.
                            warehouses[context.additionalWarehousesConfiguration.warehouse_mapping[av.id]] = Convert.ToDecimal(av.name);
                        }
                    }

                }
                if (warehouses.Keys.Count > 0)
                {
                    stock["warehouses"] = warehouses;
                }

            }
            else
            {
                stock["stock"] = product.quantity;
            }
            // Stored even when null, so the body always contains both extra price keys.
            stock["price_wholesale"] = GetExtendedPrice(product, ExtendedPriceType.Wholesale);
            stock["price_special"] = GetExtendedPrice(product, ExtendedPriceType.Special);
            // Weight is added only when the product has one.
            if(product.weight.HasValue) stock["weight"] = product.weight;
            parameters["stock"] = stock;

            return new BulkCommand(BulkCommand.Method.POST, "products/insert", parameters);
        }

        /// <summary>
        /// Downloads an image's file from the store's public image path, built from unic_name and
        /// extension. This goes through a separate WebClient, so no token is attached; only
        /// DelayIfNeeded is called on the REST wrapper first.
        /// </summary>
        public byte[] GetImage(ShoperREST.Shoper.Types.ProductImages.ProductList.List image)
        {
            string url = context.endpointUrl.TrimEnd('/') + "/userdata/gfx/" + image.unic_name + "." + image.extension;

            client.DelayIfNeeded();

            // Inside this block, the local variable named client hides the class's client
            // property.
            using (WebClient client = new WebClient())
            {
                return client.DownloadData(url);
            }
        }

        /// <summary>
        /// Posts each image of the product as a separate insert and returns how many succeeded. A
        /// failed upload is caught and skipped, so UpdateProduct compares this count with the
        /// number of images.
        /// </summary>
        public int UploadProductImages(Broker.BrokerTypes.Product product, int product_id)
        {
            int index = 0;
            foreach (byte[] image in product.images)
            {
                try
                {
                    string translation_name = product.name;
                    if (String.IsNullOrEmpty(translation_name))
                    {
                        translation_name = "Zdjęcie";
                    }

                    ShoperREST.Shoper.Types.ProductImages.ProductImage new_image = new ShoperREST.Shoper.Types.ProductImages.ProductImage();
                    new_image.product_id = product_id;
                    // The file name is the product name followed by the success counter. If the
                    // second of three images fails, the names sent are X (0) and X (1), and the
                    // result is 2.
                    new_image.file = String.Format("{0} ({1})", translation_name, index);
                    new_image.content = Convert.ToBase64String(image);
                    new_image.translations = new Dictionary<string, ShoperREST.Shoper.Types.ProductImages.ProductImage.Translation>();
                    new_image.translations[context.default_lang] = new ShoperREST.Shoper.Types.ProductImages.ProductImage.Translation();
                    new_image.translations[context.default_lang].name = translation_name;
                    string url = GetCommandUrl("product-images/insert");
                    client.PostCommand(url, null, REST.Serialize(new_image));
                    // The counter is incremented only after a successful post, so it counts
                    // successes and not images.
                    index++;
                }
                catch
                {


                }
            }

            return index;
        }

        /// <summary>
        /// Pobiera szczegóły typu cen dodatkowych. Wspopierane tylko Hurtowa i Promocyjna
        /// </summary>
        /// <param name="product"></param>
        /// <param name="price_type">Wspopierane tylko Hurtowa i Promocyjna</param>
        /// <returns></returns>
        private decimal? GetExtendedPrice(Broker.BrokerTypes.Product product, ExtendedPriceType price_type)
        {
            // The F format on an enum yields its name, so the settings key ends in Wholesale or
            // Special. An empty setting means no price of that type is used.
            string price_name = SOLVONIX_Broker.Settings.GetString(String.Format("ShoperPrice{0:F}", price_type));
            if (!String.IsNullOrEmpty(price_name))
            {

                try
                {
                    // Takes the price text of the first IndividualPrice under ExtendedPrices whose
                    // mark equals the configured name. A missing ExtendedPrices element or mark
                    // throws, and the catch below turns that into null.
                    string price_value = product.ExtendedProperties
                                    .Element("ExtendedPrices")
                                    .Elements("IndividualPrice")
                                    .Where(ip => ip.Element("mark").Value == price_name)
                                    .FirstOrDefault()
                                    ?.Element("price")
                                    ?.Value;
                    // The price is parsed with the invariant culture, so it must use a dot: 12.50
                    // becomes 12.50m.
                    decimal? price_net = price_value != null ? Convert.ToDecimal(price_value, System.Globalization.CultureInfo.InvariantCulture) : default(decimal?);
                    if (price_net.HasValue)
                    {
                        Price price_info = new Price();
                        price_info.price_net = price_net.Value;
                        price_info.vat_rate = product.Price.vat_rate;
                        // The stored value is treated as net and converted with the product's own
                        // VAT rate before being returned as gross.
                        price_info.FromNetToGross();
                        return price_info.price_gross;
                    }

                }
                catch
                {

                }

            }


            // Null is returned when the type is not configured, not found, or could not be read.
            return default(decimal?);
        }

        /// <summary>
        /// Price types the settings lookup supports. The member names become part of the settings
        /// key, so renaming one changes which setting is read.
        /// </summary>
        enum ExtendedPriceType
        {
            Wholesale,
            Special
        };
        /// <summary>
        /// Builds a flat category list with names: the tree gives the hierarchy, and the paged
        /// categories endpoint gives the default-language names. The flat list is stored as the
        /// Categories cache and returned.
        /// </summary>
        public IEnumerable<ShoperREST.Shoper.Types.CategoriesTree.CategoriesTreeItem> GetCategories()
        {
            List<ShoperREST.Shoper.Types.CategoriesTree.CategoriesTreeItem> cats = new List<ShoperREST.Shoper.Types.CategoriesTree.CategoriesTreeItem>();

            string url = GetCommandUrl("categories-tree");

            Dictionary<string, string> parameters = new Dictionary<string, string>();
            string raw_response = client.GetCommand(url, parameters);
            // The tree is fetched in one request with no paging parameters.
            cats = REST.Unserialize<List<ShoperREST.Shoper.Types.CategoriesTree.CategoriesTreeItem>>(raw_response);

            int current = 0;
            int max = 1;
            int limit = 50;
            List<ShoperREST.Shoper.Types.Categories.List> details = new List<ShoperREST.Shoper.Types.Categories.List>();

            while (current < max)
            {
                current++;

                url = GetCommandUrl("categories");
                parameters = new Dictionary<string, string>();
                parameters.Add("limit", limit.ToString());
                parameters.Add("page", current.ToString());
                raw_response = client.GetCommand(url, parameters);
                ShoperREST.Shoper.Types.Categories.CategoriesList response_object = REST.Unserialize<ShoperREST.Shoper.Types.Categories.CategoriesList>(raw_response);
                details.AddRange(response_object.list);
                max = response_object.pages;
            }


            IEnumerable<ShoperREST.Shoper.Types.CategoriesTree.CategoriesTreeItem> flat = ShoperREST.Shoper.Types.CategoriesTree.Flatten(cats, 0);
            foreach (ShoperREST.Shoper.Types.CategoriesTree.CategoriesTreeItem category in flat)
            {
                // Each node takes its name from the category detail with the same id. A node
                // without a detail or translation gets a null name.
                category.name = details.Where(c => c.category_id == category.id).FirstOrDefault()?.GetTranslation(context.default_lang)?.name;
            }

            _Categories = flat;

            return flat;

        }


        /// <summary>
        /// Paged read of availability statuses. The result is not cached.
        /// </summary>
        public IEnumerable<ShoperREST.Shoper.Types.Availabilities.List> GetAvailabilities()
        {
            List<ShoperREST.Shoper.Types.Availabilities.List> result = new List<ShoperREST.Shoper.Types.Availabilities.List>();
            int current = 0;
            int max = 1;
            int limit = 50;

            while (current < max)
            {
                current++;

                string url = GetCommandUrl("availabilities");
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("limit", limit.ToString());
                parameters.Add("page", current.ToString());
                string raw_response = client.GetCommand(url, parameters);
                ShoperREST.Shoper.Types.Availabilities response_object = REST.Unserialize<ShoperREST.Shoper.Types.Availabilities>(raw_response);
                result.AddRange(response_object.list);
                max = response_object.pages;
            }

            return result;
        }



        /// <summary>
        /// Returns the id of the first top-level category in the tree, or 1 when the tree is empty.
        /// It is read only through default_category_id.
        /// </summary>
        private int GetDefaultCategoryId()
        {

            List<ShoperREST.Shoper.Types.CategoriesTree.CategoriesTreeItem> cats = new List<ShoperREST.Shoper.Types.CategoriesTree.CategoriesTreeItem>();

            string url = GetCommandUrl("categories-tree");

            Dictionary<string, string> parameters = new Dictionary<string, string>();
            string raw_response = client.GetCommand(url, parameters);
            cats = REST.Unserialize<List<ShoperREST.Shoper.Types.CategoriesTree.CategoriesTreeItem>>(raw_response);


            return cats.FirstOrDefault()?.id ?? 1;

        }

        /// <summary>
        /// Paged read of the store's tax rates. Each call also refreshes the StoreTaxRates cache,
        /// but not the separately cached TaxRates list.
        /// </summary>
        public IEnumerable<ShoperREST.Shoper.Types.TaxRates.List> GetTaxRates()
        {
            List<ShoperREST.Shoper.Types.TaxRates.List> result = new List<ShoperREST.Shoper.Types.TaxRates.List>();
            int current = 0;
            int max = 1;
            int limit = 50;

            while (current < max)
            {
                current++;

                string url = GetCommandUrl("taxes");
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("limit", limit.ToString());
                parameters.Add("page", current.ToString());
                string raw_response = client.GetCommand(url, parameters);
                ShoperREST.Shoper.Types.TaxRates.TaxRatesList response_object = REST.Unserialize<ShoperREST.Shoper.Types.TaxRates.TaxRatesList>(raw_response);
                result.AddRange(response_object.list);
                max = response_object.pages;
            }

            _StoreTaxRates = result;

            return result;
        }

        /// <summary>
        /// Paged read of product options; each call replaces the ProductOptions cache.
        /// </summary>
        public IEnumerable<ShoperREST.Shoper.Types.ProductOptions.List> GetProductOptions()
        {
            List<ShoperREST.Shoper.Types.ProductOptions.List> result = new List<ShoperREST.Shoper.Types.ProductOptions.List>();
            int current = 0;
            int max = 1;
            int limit = 50;

            while (current < max)
            {
                current++;

                string url = GetCommandUrl("options");
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("limit", limit.ToString());
                parameters.Add("page", current.ToString());
                string raw_response = client.GetCommand(url, parameters);
                ShoperREST.Shoper.Types.ProductOptions.ProductOptionsList response_object = REST.Unserialize<ShoperREST.Shoper.Types.ProductOptions.ProductOptionsList>(raw_response);
                result.AddRange(response_object.list);
                max = response_object.pages;
            }

            _ProductOptions = result;

            return result;
        }

        /// <summary>
        /// Builds one DELETE command for each special offer of the product, without sending any. A
        /// product with no offers gives an empty list; ExecuteBulk accepts at most 25 commands per
        /// call.
        /// </summary>
        public IEnumerable<BulkCommand> ClearProductSpecialPrice(int product_id)
        {
            List<BulkCommand> operations = new List<BulkCommand>();
            IEnumerable<ShoperREST.Shoper.Types.SpecialOffers.List> specialoffers = GetSpecialOffers(product_id);
            if (specialoffers.Any())
            {
                foreach (ShoperREST.Shoper.Types.SpecialOffers.List specialoffer in specialoffers)
                {
                    BulkCommand operation = new BulkCommand(BulkCommand.Method.DELETE, string.Format("specialoffers/{0}", specialoffer.promo_id), null);
                    operations.Add(operation); // bulk support
                }
            }
            return operations;
        }

        /// <summary>
        /// Paged read of one product's special offers. The filter compares product_id for equality,
        /// not with an IN list.
        /// </summary>
        public IEnumerable<ShoperREST.Shoper.Types.SpecialOffers.List> GetSpecialOffers(int product_id)
        {
            List<ShoperREST.Shoper.Types.SpecialOffers.List> result = new List<ShoperREST.Shoper.Types.SpecialOffers.List>();
            int current = 0;
            int max = 1;
            int limit = 50;

            while (current < max)
            {
                current++;

                string url = GetCommandUrl("specialoffers");
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("limit", limit.ToString());
                parameters.Add("page", current.ToString());
                parameters.Add("filters", String.Format("{{\"product_id\":{0}}}", product_id));

                string raw_response = client.GetCommand(url, parameters);
                ShoperREST.Shoper.Types.SpecialOffers response_object = REST.Unserialize<ShoperREST.Shoper.Types.SpecialOffers>(raw_response);
                result.AddRange(response_object.list);
                max = response_object.pages;
            }

            return result;
        }

        /// <summary>
        /// Paged read of producers; each call replaces the Producers cache.
        /// </summary>
        public IEnumerable<ShoperREST.Shoper.Types.Producers.List> GetProducers()
        {
            List<ShoperREST.Shoper.Types.Producers.List> result = new List<ShoperREST.Shoper.Types.Producers.List>();
            int current = 0;
            int max = 1;
            int limit = 50;

            while (current < max)
            {
                current++;

                string url = GetCommandUrl("producers");
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("limit", limit.ToString());
                parameters.Add("page", current.ToString());
                string raw_response = client.GetCommand(url, parameters);
                ShoperREST.Shoper.Types.Producers.ProducersList response_object = REST.Unserialize<ShoperREST.Shoper.Types.Producers.ProducersList>(raw_response);
                result.AddRange(response_object.list);
                max = response_object.pages;
            }

            _Producers = result;

            return result;
        }



        /// <summary>
        /// Paged read of attributes. The result is not cached.
        /// </summary>
        public IEnumerable<ShoperREST.Shoper.Types.Attributes.List> GetAttributes()
        {
            List<ShoperREST.Shoper.Types.Attributes.List> result = new List<ShoperREST.Shoper.Types.Attributes.List>();
            int current = 0;
            int max = 1;
            int limit = 50;

            while (current < max)
            {
                current++;

                string url = GetCommandUrl("attributes");
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("limit", limit.ToString());
                parameters.Add("page", current.ToString());
                string raw_response = client.GetCommand(url, parameters);
                ShoperREST.Shoper.Types.Attributes.AttributesList response_object = REST.Unserialize<ShoperREST.Shoper.Types.Attributes.AttributesList>(raw_response);
                result.AddRange(response_object.list);
                max = response_object.pages;
            }

            return result;
        }

        /// <summary>
        /// Paged read of option groups; each call replaces the OptionGroups cache.
        /// </summary>
        public IEnumerable<ShoperREST.Shoper.Types.OptionGroups.List> GetOptionGroups()
        {
            List<ShoperREST.Shoper.Types.OptionGroups.List> result = new List<ShoperREST.Shoper.Types.OptionGroups.List>();
            int current = 0;
            int max = 1;
            int limit = 50;

            while (current < max)
            {
                current++;

                string url = GetCommandUrl("option-groups");
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("limit", limit.ToString());
                parameters.Add("page", current.ToString());
                string raw_response = client.GetCommand(url, parameters);
                ShoperREST.Shoper.Types.OptionGroups.OptionGroupsList response_object = REST.Unserialize<ShoperREST.Shoper.Types.OptionGroups.OptionGroupsList>(raw_response);
                result.AddRange(response_object.list);
                max = response_object.pages;
            }

            _OptionGroups = result;

            return result;
        }

        /// <summary>
        /// Paged read of option values; each call replaces the OptionValues cache.
        /// </summary>
        public IEnumerable<ShoperREST.Shoper.Types.OptionValues.List> GetOptionValues()
        {
            List<ShoperREST.Shoper.Types.OptionValues.List> result = new List<ShoperREST.Shoper.Types.OptionValues.List>();
            int current = 0;
            int max = 1;
            int limit = 50;

            while (current < max)
            {
                current++;

                string url = GetCommandUrl("option-values");
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("limit", limit.ToString());
                parameters.Add("page", current.ToString());
                string raw_response = client.GetCommand(url, parameters);
                ShoperREST.Shoper.Types.OptionValues.OptionValuesList response_object = REST.Unserialize<ShoperREST.Shoper.Types.OptionValues.OptionValuesList>(raw_response);
                result.AddRange(response_object.list);
                max = response_object.pages;
            }

            _OptionValues = result;

            return result;
        }



        /// <summary>
        /// Makes sure both hidden order-details fields exist under their exact default-language
        /// names, and creates any that are missing. Open calls it, so reading the
        /// AdditionalFieldId_ accessors later finds both fields without another request.
        /// </summary>
        public void PrepareAdditionalFields()
        {
            if (!AdditionalFields.Where(f => f.GetName(context.default_lang) == additional_field_dokument).Any())
            {
                //Numer dokumentu sprzedaży
                ShoperREST.Shoper.Types.AdditionalFields.List field = new ShoperREST.Shoper.Types.AdditionalFields.List();
                field.active = 1;
                field.locate= ShoperREST.Shoper.Types.AdditionalFields.Locate.order_details; /* Zamówienie - szczegóły (ID: 112) = order_details */
                field.type = ShoperREST.Shoper.Types.AdditionalFields.Type.hidden; /* Ukryte wartości = hidden */
                field.req = 0;
                field.translations = new Dictionary<string, ShoperREST.Shoper.Types.AdditionalFields.Translation>();
                field.translations[context.default_lang] = new ShoperREST.Shoper.Types.AdditionalFields.Translation();
                field.translations[context.default_lang].name = additional_field_dokument;
                field.translations[context.default_lang].description = "Numer dokumentu sprzedaży zamówienia pobranego za pomocą integratora SubSync";

                // The new id is stored on the object, which is then added to the cached list. This
                // lets the lookups match the field at once.
                field.field_id = AddAdditionalField(field);
                AdditionalFields.Add(field);
            }

            if (!AdditionalFields.Where(f => f.GetName(context.default_lang) == additional_field_imported).Any())
            {
                //Znacznik importu zamówienia
                ShoperREST.Shoper.Types.AdditionalFields.List field = new ShoperREST.Shoper.Types.AdditionalFields.List();
                field.active = 1;
                field.locate = ShoperREST.Shoper.Types.AdditionalFields.Locate.order_details; /* Zamówienie - szczegóły (ID: 112) = order_details */
                field.type = ShoperREST.Shoper.Types.AdditionalFields.Type.hidden; /* Ukryte wartości = hidden */
                field.req = 0;
                field.translations = new Dictionary<string, ShoperREST.Shoper.Types.AdditionalFields.Translation>();
                field.translations[context.default_lang] = new ShoperREST.Shoper.Types.AdditionalFields.Translation();
                field.translations[context.default_lang].name = additional_field_imported;
                field.translations[context.default_lang].description = "Ten znacznik wskazuje, czy zamówienie zostało już zaimportowane za pomocą integratora SubSync";

                field.field_id = AddAdditionalField(field);
                AdditionalFields.Add(field);
            }
        }

        /// <summary>
        /// Sends a direct PUT with the serialised order object. It returns false on every path and
        /// does not examine the response body, so callers get no success signal from the return
        /// value.
        /// </summary>
        public bool UpdateOrder(long order_id, Object patched_order)
        {
            string url = GetCommandUrl(String.Format("orders/{0}", order_id));
            string body = ObjectToJSON(patched_order);
            string raw_response = client.PutCommand(url, null, body);
            return false; //Znany błąd API, nie aktualizuj statusu wyników, nie działa https://developers.shoper.pl/developers/api/resources/orders/update
        }
        #endregion

        #region IDisposable

        /// <summary>
        /// Holds no resources to release; the REST wrapper and the caches are left as they are.
        /// </summary>
        public void Dispose()
        {

        }
        #endregion

        #region Accesors
        /// <summary>
        /// Order statuses as id/name pairs, with the name taken from the default-language
        /// translation. A status without that translation gets a null name.
        /// </summary>
        public System.Collections.Generic.List<IdNamePair> OrderStatuses
        {
            get
            {
                if (_OrderStatuses == null)
                {
                    IEnumerable<ShoperREST.Shoper.Types.Statuses.List> statuses = GetOrderStatuses();
                    _OrderStatuses = new List<IdNamePair>(statuses.Select(s => new IdNamePair(s.status_id.ToString(), s.GetTranslation(context.default_lang)?.name)));
                }

                return _OrderStatuses;
            }
        }

        /// <summary>
        /// Currencies as id/name pairs, fetched on first read and cached.
        /// </summary>
        public List<IdNamePair> Currencies
        {
            get
            {
                if (_Currencies == null)
                {
                    IEnumerable<ShoperREST.Shoper.Types.Currencies.List> currencies = GetCurrencies();

                    _Currencies = new List<IdNamePair>(currencies.Select(s => new IdNamePair(s.currency_id.ToString(), s.name)));
                }

                return _Currencies;
            }
        }

        /// <summary>
        /// Shipping methods as id/name pairs. A method without a default-language name gets a
        /// placeholder text instead of null.
        /// </summary>
        public List<IdNamePair> ShippingMethods
        {
            get
            {
                if (_ShippingMethods == null)
                {
                    IEnumerable<ShoperREST.Shoper.Types.ShippingMethods.List> methods = GetShippingMethods();

                    _ShippingMethods = new List<IdNamePair>(methods.Select(m => new IdNamePair(m.shipping_id, m.GetTranslation(context.default_lang)?.name ?? "(brak nazwy)")));
                }

                return _ShippingMethods;
            }
        }
        /// <summary>
        /// Store tax rates mapped to broker rates: id comes from tax_id, rate from the value and
        /// label from the name. CreateProduct and UpdateProduct match product VAT rates against
        /// this list.
        /// </summary>
        public List<Broker.BrokerTypes.TaxRate> TaxRates
        {
            get
            {
                if (_TaxRates == null)
                {
                    IEnumerable<ShoperREST.Shoper.Types.TaxRates.List> rates = GetTaxRates();

                    _TaxRates = new List<Broker.BrokerTypes.TaxRate>(rates.Select(rate => new Broker.BrokerTypes.TaxRate { id = rate.tax_id, rate = rate.value, label = rate.name }));
                }

                return _TaxRates;
            }
        }

        /// <summary>
        /// Returns the cached list itself, not a copy. PrepareAdditionalFields adds new fields to
        /// it, and any caller that changes it affects later lookups.
        /// </summary>
        public List<ShoperREST.Shoper.Types.AdditionalFields.List> AdditionalFields
        {
            get
            {
                if (_AdditionalFields == null)
                {
                    _AdditionalFields = GetAdditionalFields().ToList();
                }

                return _AdditionalFields;
            }
        }

        /// <summary>
        /// Id of the sales-document field, or null if no field has that exact name.
        /// </summary>
        public int? AdditionalFieldId_Dokument
        {
            get
            {
                return AdditionalFields.Where(af => af.GetName(context.default_lang) == additional_field_dokument).FirstOrDefault()?.field_id;
            }
        }

        /// <summary>
        /// Id of the import-marker field, or null if no field has that exact name.
        /// </summary>
        public int? AdditionalFieldId_Imported
        {
            get
            {
                return AdditionalFields.Where(af => af.GetName(context.default_lang) == additional_field_imported).FirstOrDefault()?.field_id;
            }
        }

        /// <summary>
        /// Unlike the two lookups above, this one compares names without regard to case, against
        /// the configured field name; it returns null if nothing matches.
        /// </summary>
        public int? AdditionalFieldId_WantInvoice
        {
            get
            {
                return AdditionalFields.Where(af => String.Compare(af.GetName(context.default_lang), context.want_invoice_field, true) == 0).FirstOrDefault()?.field_id;
            }
        }

        /// <summary>
        /// The first read calls GetCategories, which fills the cache; later reads return the stored
        /// list.
        /// </summary>
        public IEnumerable<ShoperREST.Shoper.Types.CategoriesTree.CategoriesTreeItem> Categories
        {
            get
            {
                if (_Categories == null)
                    GetCategories();

                return _Categories;
            }
        }

        /// <summary>
        /// Filled by GetTaxRates on first read.
        /// </summary>
        public IEnumerable<ShoperREST.Shoper.Types.TaxRates.List> StoreTaxRates
        {
            get
            {
                if (_StoreTaxRates == null)
                    GetTaxRates();

                return _StoreTaxRates;
            }
        }
        public IEnumerable<ShoperREST.Shoper.Types.ProductOptions.List> ProductOptions
        {
            get
            {
                if (_ProductOptions == null)
                    GetProductOptions();

                return _ProductOptions;
            }
        }

        public IEnumerable<ShoperREST.Shoper.Types.Producers.List> Producers
        {
            get
            {
                if (_Producers == null)
                    GetProducers();

                return _Producers;
            }
        }
        public IEnumerable<ShoperREST.Shoper.Types.OptionGroups.List> OptionGroups
        {
            get
            {
                if (_OptionGroups == null)
                    GetOptionGroups();

                return _OptionGroups;
            }
        }
        public IEnumerable<ShoperREST.Shoper.Types.OptionValues.List> OptionValues
        {
            get
            {
                if (_OptionValues == null)
                    GetOptionValues();

                return _OptionValues;
            }
        }
        /// <summary>
        /// The first read opens the session: Open assigns _client through the setter, so the getter
        /// is not reached again with a null field.
        /// </summary>
        private REST client { get { if (_client == null) { Open(); } return _client; } set { _client = value; } }


        #endregion
    }
}
