/*
 * Tests how the IAI HTTP client pages through the order list against a LocalServer. The server
 * answers every request with as many results as the request asks for and reports three pages. The
 * test checks that the client stops once the requested count is reached and that it signs requests
 * with a key built from the date and the password.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Broker.Tests.IAI
{
    public class IAIHTTPClientTests
    {
        static string Sha1(string s) => string.Concat(SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(s)).Select(b => b.ToString("x2")));

        [Fact]
        public async Task OrderListIsReadPageByPageUpToTheLimitWithTheDailyKey()
        {
            var requests = new List<JObject>();
            // Each reply returns resultsLimit orders and reports three pages, so only the client's
            // own limit can stop the paging.
            var server = new LocalServer(2, (url, body) =>
            {
                Assert.Equal("?gate=orders/get/107/json", url.Query);
                var request = JObject.Parse(body);
                requests.Add(request);
                var results = new JArray(Enumerable.Range(0, (int)request["params"]["resultsLimit"]).Select(k => new JObject { ["orderSerialNumber"] = k }));
                return new JObject { ["errors"] = new JObject { ["faultCode"] = 0 }, ["resultsNumberPage"] = 3, ["Results"] = results }.ToString();
            });
            var context = new IAIHTTP.Context(StorePlatform.IAI) { shop_url = server.Url, user_name = "api", password = "secret" };

            // ToList forces the whole read. 150 orders need two pages of 100, so the third page is
            // never requested and the result is cut to 150.
            var orders = new IAIHTTP.IAI.IAIHTTPClient(context).GetOrderList(new[] { "new" }, 150).ToList();
            await server.Finish();

            Assert.Equal(150, orders.Count);
            Assert.Equal(new[] { 0, 1 }, requests.Select(r => (int)r["params"]["resultsPage"]));
            Assert.Equal(new[] { 100, 100 }, requests.Select(r => (int)r["params"]["resultsLimit"]));
            // The key is the SHA-1 of today's local yyyyMMdd date followed by the hex SHA-1 of the
            // password, all in lowercase hex.
            Assert.Equal(Sha1(DateTime.Now.ToString("yyyyMMdd") + Sha1("secret")), (string)requests[0]["authenticate"]["authenticateKey"]);
        }
    }
}
