using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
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
        public void OrderListReadsPagesByConfirmationDate()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            var requests = new List<string>();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    var c = listener.GetContext();
                    var body = WebUtility.UrlDecode(new StreamReader(c.Request.InputStream).ReadToEnd());
                    requests.Add(body);
                    var count = body.Contains("getOrders") ? (requests.Count(r => r.Contains("getOrders")) == 1 ? 100 : 1) : 0;
                    var orders = string.Join(",", Enumerable.Range(0, count).Select(i =>
                        $"{{\"order_id\":{requests.Count * 1000 + i},\"order_status_id\":1,\"date_confirmed\":{5000 + i},\"delivery_price\":0,\"products\":[]}}"));
                    var reply = Encoding.UTF8.GetBytes($"{{\"status\":\"SUCCESS\",\"orders\":[{orders}],\"statuses\":[]}}");
                    c.Response.OutputStream.Write(reply, 0, reply.Length);
                    c.Response.Close();
                }
            });
            try
            {
                var context = new Context(StorePlatform.Baselinker) { endpoint = $"http://127.0.0.1:{port}/", token = "t", maxRequestRate = 0 };
                var list = new BaselinkerClient(context).GetOrderList(null, 0);

                Assert.Equal(101, list.Orders.Count);
                Assert.Contains("\"date_confirmed_from\":5100", requests.Where(r => r.Contains("getOrders")).Last());
            }
            finally
            {
                listener.Stop();
            }
        }
    }
}
