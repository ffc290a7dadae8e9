/*
 * Checks that SkyshopClient.GetProductList pages through getProducts by the start parameter and
 * stops after max_product_pages, even when every page comes back full.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Broker.Tests.Skyshop
{
    public class SkyshopClientTests
    {
        [Fact]
        public async Task ProductListStopsAtTheMaxProductPages()
        {
            var starts = new List<string>();
            var server = new LocalServer(2, (url, body) =>
            {
                // The query is split by hand. A repeated key would make ToDictionary throw, and a
                // value containing '=' would be cut short.
                var query = url.Query.TrimStart('?').Split('&').Select(p => p.Split('=')).ToDictionary(p => p[0], p => p[1]);
                Assert.Equal("KEY", query["APIkey"]);
                Assert.Equal("getProducts", query["function"]);
                starts.Add(query["start"]);
                var page = new JObject();
                for (int i = 0; i < 1000; i++)
                    page[i.ToString()] = new JObject { ["prod_id"] = int.Parse(query["start"]) + i, ["prod_symbol"] = "S" + i };
                return page.ToString();
            });
            var context = new SkyshopClient.Context(StorePlatform.Skyshop) { service_url = server.Url, api_key = "KEY", max_product_pages = 2, request_rate = 100 };

            var items = new SkyshopClient.SkyshopClient(context).GetProductList().ProductListItem;
            await server.Finish();

            // Two full pages of 1000 with max_product_pages 2 give starts 0 and 1000 and no third
            // request.
            Assert.Equal(new[] { "0", "1000" }, starts);
            Assert.Equal(2000, items.Count);
            Assert.Equal(1999, items.Last().id);
        }
    }
}
