using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Broker.BrokerTypes;
using Broker.Tests.BrokerTypes;
using Xunit;

namespace Broker.Tests.Ebay
{
    [Collection("Settings")]
    public class EbayTests
    {
        const string Order = "<Order><OrderID>12-34</OrderID><CreatedTime>2026-12-10T10:00:00.000Z</CreatedTime>"
            + "<Total currencyID=\"PLN\">60</Total><OrderStatus>Completed</OrderStatus><CheckoutStatus><PaymentMethod>PayPal</PaymentMethod></CheckoutStatus>"
            + "<BuyerUserID>jan1</BuyerUserID><ShippingAddress><Name>Jan Nowak</Name><Country>PL</Country></ShippingAddress>"
            + "<ShippingServiceSelected><ShippingService>Kurier</ShippingService><ShippingServiceCost currencyID=\"PLN\">10</ShippingServiceCost></ShippingServiceSelected>"
            + "<TransactionArray><Transaction><Buyer><Email>jan@example.com</Email></Buyer><Item><ItemID>11</ItemID><SKU>ABC</SKU><Title>Kubek</Title></Item>"
            + "<QuantityPurchased>2</QuantityPurchased><TransactionPrice currencyID=\"PLN\">25</TransactionPrice></Transaction></TransactionArray></Order>";

        [Fact]
        public async Task ImportsAListedOrderThroughTradingApiCalls()
        {
            var requests = new List<string>();
            var server = new LocalServer(3, (url, body) =>
            {
                requests.Add(body);
                var orders = body.Contains("<PageNumber>2</PageNumber>") ? "" : Order;
                return $"<GetOrdersResponse xmlns=\"urn:ebay:apis:eBLBaseComponents\"><Ack>Success</Ack><OrderArray>{orders}</OrderArray></GetOrdersResponse>";
            });
            using (new SettingsFile($"{{\"Ebay_ServerUrl\":\"{server.Url}/ws/api.dll\",\"Ebay_AppKey\":\"TOKEN\"}}"))
            {
                var ebay = BrokerProxy.BrokerProxyFactory(StorePlatform.Ebay);

                var listed = ebay.GetOrderListCommand(new List<int>(), new List<string> { "Completed" }, 10).Orders.Single();
                var order = ebay.GetOrdersCommand(new List<long> { listed.id }, null).Orders.Single();
                await server.Finish();

                Assert.Equal("12-34", listed.sub_id);
                Assert.Contains("<eBayAuthToken>TOKEN</eBayAuthToken>", requests[0]);
                Assert.Contains("<OrderID>12-34</OrderID>", requests[2]);
                Assert.Equal("jan@example.com", order.CustomerPayment.email);
                Assert.Equal(new[] { "ABC", null }, order.Positions.Select(p => p.symbol));
                Assert.Equal(60m, order.Positions.Sum(p => p.quantity * p.Price.price_gross));
            }
        }
    }
}
