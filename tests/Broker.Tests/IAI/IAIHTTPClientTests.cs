using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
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
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            var requests = new List<JObject>();
            var server = Task.Run(() =>
            {
                for (int i = 0; i < 2; i++)
                {
                    var ctx = listener.GetContext();
                    Assert.Equal("gate=orders/get/107/json", ctx.Request.Url.Query.TrimStart('?'));
                    var request = JObject.Parse(new StreamReader(ctx.Request.InputStream).ReadToEnd());
                    requests.Add(request);
                    var n = (int)request["params"]["resultsLimit"];
                    var results = new JArray(Enumerable.Range(0, n).Select(k => new JObject { ["orderSerialNumber"] = k }));
                    var body = Encoding.UTF8.GetBytes(new JObject { ["errors"] = new JObject { ["faultCode"] = 0 }, ["resultsNumberPage"] = 3, ["Results"] = results }.ToString());
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                    ctx.Response.Close();
                }
            });
            var context = new IAIHTTP.Context(StorePlatform.IAI) { shop_url = $"http://127.0.0.1:{port}", user_name = "api", password = "secret" };

            var orders = new IAIHTTP.IAI.IAIHTTPClient(context).GetOrderList(new[] { "new" }, 150).ToList();
            await await Task.WhenAny(server, Task.Delay(5000));
            listener.Stop();

            Assert.Equal(150, orders.Count);
            Assert.Equal(new[] { 0, 1 }, requests.Select(r => (int)r["params"]["resultsPage"]));
            Assert.Equal(new[] { 100, 50 }, requests.Select(r => (int)r["params"]["resultsLimit"]));
            Assert.Equal(Sha1(DateTime.Now.ToString("yyyyMMdd") + Sha1("secret")), (string)requests[0]["authenticate"]["authenticateKey"]);
        }
    }
}
