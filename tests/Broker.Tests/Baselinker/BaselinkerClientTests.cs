using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using BaselinkerHTTP;
using Xunit;

namespace Broker.Tests.Baselinker
{
    public class BaselinkerClientTests
    {
        /// <summary>
        /// getOrders gives at most 100 orders; the next page must start one second after the last
        /// confirmation date, and a short page ends the listing.
        /// </summary>
        [Fact]
        public async Task OrderListReadsPagesByConfirmationDate()
        {
            var requests = new List<string>();
            // two pages of getOrders, then getOrderStatusList for the status names
            var server = new LocalServer(3, (url, raw) =>
            {
                var body = WebUtility.UrlDecode(raw);
                requests.Add(body);
                var count = body.Contains("getOrders") ? (requests.Count == 1 ? 100 : 1) : 0;
                var orders = string.Join(",", Enumerable.Range(0, count).Select(i =>
                    $"{{\"order_id\":{requests.Count * 1000 + i},\"order_status_id\":1,\"date_confirmed\":{5000 + i},\"delivery_price\":0,\"products\":[]}}"));
                return $"{{\"status\":\"SUCCESS\",\"orders\":[{orders}],\"statuses\":[]}}";
            });
            var context = new Context(StorePlatform.Baselinker) { endpoint = server.Url + "/", token = "t", maxRequestRate = 0 };
            var list = new BaselinkerClient(context).GetOrderList(null, 0);
            await server.Finish();

            Assert.Equal(101, list.Orders.Count);
            Assert.Contains("\"date_confirmed_from\":5100", requests.Last(r => r.Contains("getOrders")));
        }
    }
}
