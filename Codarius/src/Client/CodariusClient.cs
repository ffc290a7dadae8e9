/*
 * Calls the Codarius shop's REST API through RestSharp. Each public method builds a path under
 * api/v1/ and hands it to Request. Request adds a bearer header from the cached AccessToken and an
 * optional query or JSON body, then Execute sends it. Execute throws on transport or non-success
 * answers and deserialises the JSON content into the asked type. The RestClient and the token are
 * created lazily and kept on the instance, so one client reuses both across calls.
 */
using Codarius.Client.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using System;
using System.Collections.Generic;

namespace Codarius.Client
{
    /// <summary>
    /// Client of the Codarius shop API at {service_url}/api/v1/..., authorised with a bearer
    /// token from the password grant at {service_url}/api/oauth/v2/token. Products and variants
    /// are addressed by code; lists are plain JSON arrays.
    /// </summary>
    public class CodariusClient
    {
        /// <summary>
        /// A page with fewer items ends GetProductsList, so a catalogue of exactly 200 products
        /// costs a third request that returns an empty page.
        /// </summary>
        const int page_size = 100;

        private readonly Context context;
        /// <summary>
        /// Built on first use of Client from context.service_url; a later change to service_url on
        /// the context is not picked up by this instance.
        /// </summary>
        private RestClient client;
        private string access_token;
        /// <summary>
        /// Local time after which AccessToken requests a new token.
        /// </summary>
        private DateTime access_token_expires;

        public CodariusClient(Context context)
        {
            this.context = context;
        }

        private RestClient Client
        {
            get { return client ?? (client = new RestClient(context.service_url)); }
        }

        /// <summary>
        /// The token is fetched on first use and again a minute before expires_in runs out.
        /// </summary>
        private string AccessToken
        {
            get
            {
                // The token request goes through Execute rather than Request, so it carries no
                // Authorization header and does not call AccessToken again.
                if (access_token == null || DateTime.Now >= access_token_expires)
                {
                    var request = new RestRequest("api/oauth/v2/token", Method.POST);
                    request.AddParameter("grant_type", "password");
                    request.AddParameter("username", context.username);
                    request.AddParameter("password", context.password);
                    var token = Execute<JObject>(request);
                    access_token = (string)token["access_token"];
                    // The token expires 60 s before the server's expires_in runs out, and 3600 s
                    // is assumed when expires_in is missing: 3600 gives an expiry 3540 s from now.
                    access_token_expires = DateTime.Now.AddSeconds(((int?)token["expires_in"] ?? 3600) - 60);
                }
                return access_token;
            }
        }

        private T Request<T>(string resource, Method method, object body = null, Action<RestRequest> query = null)
        {
            var request = new RestRequest("api/v1/" + resource, method);
            // AccessToken is read while the request is built, so an expired token is renewed
            // before this request goes out.
            request.AddHeader("Authorization", "Bearer " + AccessToken);
            query?.Invoke(request);
            // The body is serialised to raw JSON with content type application/json; a null body
            // sends none, as for the GET calls.
            if (body != null)
                request.AddParameter("application/json", JsonConvert.SerializeObject(body), ParameterType.RequestBody);
            return Execute<T>(request);
        }

        private T Execute<T>(RestRequest request)
        {
            IRestResponse response = Client.Execute(request);
            // ErrorException covers failures without a usable answer, such as network errors; an
            // answer with a non-success status fails the next check, and its content is put in the
            // message.
            if (response.ErrorException != null)
                throw new Exception("Błąd komunikacji ze sklepem Codarius: " + response.ErrorException.Message, response.ErrorException);
            if (!response.IsSuccessful)
                throw new Exception($"Błąd sklepu Codarius ({(int)response.StatusCode} {response.StatusCode}): {response.Content}");
            return JsonConvert.DeserializeObject<T>(response.Content);
        }

        private static string Escape(string code)
        {
            // Escapes the code as one path segment, so a slash or space in a code cannot change
            // the route; a null code gives an empty segment.
            return Uri.EscapeDataString(code ?? "");
        }

        public List<GetTaxRatesResult.Item> GetTaxRates()
        {
            return Request<List<GetTaxRatesResult.Item>>("tax-rates", Method.GET);
        }

        /// <summary>
        /// Creates the product, then its variant under the same code; returns the product id.
        /// </summary>
        public int CreateProduct(string code, object productData, object variantData)
        {
            int id = Request<JObject>("products", Method.POST, productData)["id"].Value<int>();
            // The variant path comes from code alone, so the product must have been created under
            // that same code; if this call throws, the product already exists.
            Request<JToken>($"products/{Escape(code)}/variants", Method.POST, variantData);
            return id;
        }

        /// <summary>
        /// Sends only the members set on each object; an object with none sends no request.
        /// </summary>
        public void UpdateProductOrVariant(string code, object productData, object variantData)
        {
            // Both objects must be IDictionary<string, object>, such as an ExpandoObject; any
            // other type makes the cast throw.
            if (((IDictionary<string, object>)productData).Count > 0)
                Request<JToken>($"products/{Escape(code)}", Method.PATCH, productData);
            // The variant is addressed by the product code as well, the same code under which
            // CreateProduct creates it.
            if (((IDictionary<string, object>)variantData).Count > 0)
                Request<JToken>($"products/{Escape(code)}/variants/{Escape(code)}", Method.PATCH, variantData);
        }

        public List<GetTaxonsResult.Item> GetCategories()
        {
            return Request<List<GetTaxonsResult.Item>>("taxons", Method.GET);
        }

        public List<GetOrderResult> GetOrdersList(List<string> states, int limit)
        {
            return Request<List<GetOrderResult>>("orders", Method.GET, null, request =>
            {
                request.AddQueryParameter("limit", limit.ToString());
                // state[] is added once per state; an empty list sends only limit.
                foreach (var state in states)
                    request.AddQueryParameter("state[]", state);
            });
        }

        public GetOrderResult GetOrder(long id)
        {
            return Request<GetOrderResult>($"orders/{id}", Method.GET);
        }

        public List<GetPaymentMethodsResult.Item> GetPaymentMethods()
        {
            return Request<List<GetPaymentMethodsResult.Item>>("payment-methods", Method.GET);
        }

        public GetProductResult GetProduct(string code)
        {
            return Request<GetProductResult>($"products/{Escape(code)}", Method.GET);
        }

        public GetVariantResult GetVariant(string productCode, string variantCode)
        {
            return Request<GetVariantResult>($"products/{Escape(productCode)}/variants/{Escape(variantCode)}", Method.GET);
        }

        /// <summary>
        /// Every product, read page by page; a page shorter than page_size is the last.
        /// </summary>
        public List<GetProductsListResult.Item> GetProductsList()
        {
            var value = new List<GetProductsListResult.Item>();
            for (int page = 1; ; page++)
            {
                var items = Request<List<GetProductsListResult.Item>>("products", Method.GET, null, request =>
                {
                    // The lambda runs inside Request during this iteration, so it reads the
                    // current page number.
                    request.AddQueryParameter("page", page.ToString());
                    request.AddQueryParameter("limit", page_size.ToString());
                });
                value.AddRange(items);
                // An empty page also ends the loop.
                if (items.Count < page_size)
                    return value;
            }
        }
    }
}
