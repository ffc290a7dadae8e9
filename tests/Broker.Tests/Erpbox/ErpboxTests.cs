/*
 * Tests the Erpbox broker against a local StubHost serving JSON files from a per-test temp folder.
 * The seeded data holds an API client with an issued token pair, status and payment maps, two
 * orders, two products and two categories. Connector writes the shared settings file with the
 * client credentials and access token, then builds a new proxy. The tests cover order import, the
 * maps, status changes, shipping and invoices, product sync, categories and token refresh, each
 * checking what a later read returns. Dispose removes the settings, the host and the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Broker.BrokerTypes;
using Broker.Tests.BrokerTypes;
using Newtonsoft.Json.Linq;
using Stubs;
using Xunit;

namespace Broker.Tests.Erpbox
{
    /// <summary>
    /// Shares the settings file with the other connector test classes, so the collection keeps them
    /// from running at the same time.
    /// </summary>
    [Collection("Settings")]
    public class ErpboxTests : IDisposable
    {
        readonly string data = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        readonly StubHost host;
        readonly SettingsFile settings;

        // Starts the Erpbox stand-in with one API client, an issued token, the order maps, two orders, two products and two categories.
        public ErpboxTests()
        {
            var dir = Path.Combine(data, "erpbox");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "clients.json"), @"[{""clientId"": ""C1"", ""clientSecret"": ""S3CRET"", ""authCode"": ""CODE1""}]");
            File.WriteAllText(Path.Combine(dir, "tokens.json"), @"[{""accessToken"": ""T0"", ""refreshToken"": ""R0"", ""clientId"": ""C1""}]");
            File.WriteAllText(Path.Combine(dir, "status.json"), @"[{""id"": 1, ""name"": ""Nowe""}, {""id"": 2, ""name"": ""Wysłane""}]");
            File.WriteAllText(Path.Combine(dir, "payment.json"), @"[{""id"": 1, ""name"": ""Przelew""}, {""id"": 2, ""name"": ""Pobranie""}]");
            // AL1 adds up: two goods at 24.6 gross make 49.2, and a 12.3 shipping item of type 2
            // brings the total to 61.5. AL2 holds only a shipping item.
            File.WriteAllText(Path.Combine(dir, "orders.json"), @"[
                {""id"": ""AL1"", ""status"": 1, ""paymentType"": 2, ""originalCurrency"": ""PLN"", ""originalAmountTotalWithTax"": 61.5, ""orderedAt"": ""2026-03-01T10:00:00Z"",
                 ""addressCustomer"": {""name"": ""Jan Nowak"", ""city"": ""Kraków""},
                 ""orderItems"": [{""sku"": ""MLT-1"", ""originalName"": ""Młotek"", ""originalPriceWithTax"": 24.6, ""quantity"": 2, ""tax"": 23, ""type"": 1},
                                  {""originalName"": ""Kurier"", ""originalPriceWithTax"": 12.3, ""quantity"": 1, ""tax"": 23, ""type"": 2}]},
                {""id"": ""AL2"", ""status"": 2, ""originalAmountTotalWithTax"": 10, ""orderedAt"": ""2026-03-02T10:00:00Z"",
                 ""orderItems"": [{""originalName"": ""Paczkomat"", ""originalPriceWithTax"": 10, ""quantity"": 1, ""type"": 2}]}]");
            // Product status 1 and 0 are what the product list reports as checked and unchecked.
            File.WriteAllText(Path.Combine(dir, "products.json"), @"[
                {""id"": 1, ""sku"": ""MLT-1"", ""name"": ""Młotek"", ""quantity"": 10, ""priceWithTax"": 24.6, ""tax"": 23, ""status"": 1},
                {""id"": 2, ""sku"": ""KLC-2"", ""name"": ""Klucz"", ""quantity"": 3, ""priceWithTax"": 12.3, ""tax"": 23, ""status"": 0}]");
            // Category 2 names 1 among its parents, which the category read reports as parent id
            // 1; category 1 has no parents and reads as 0.
            File.WriteAllText(Path.Combine(dir, "categories.json"), @"[{""id"": 1, ""name"": ""Narzędzia""}, {""id"": 2, ""name"": ""Młotki"", ""parentIds"": [1]}]");
            host = new StubHost(0, data);
            settings = new SettingsFile();
        }

        /// <summary>
        /// sendDocNumber is written as bool.ToString text, so the setting reads "True" or "False".
        /// </summary>
        BrokerProxy Connector(string secret = "S3CRET", string accessToken = "T0", bool sendDocNumber = false)
        {
            File.WriteAllText(SOLVONIX_Broker.Settings.FilePath, new JObject
            {
                ["ErpboxApiEndpoint"] = host.Url("erpbox"), ["ErpboxClientId"] = "C1", ["ErpboxClientSecret"] = secret,
                ["ErpboxAuthCode"] = "CODE1", ["ErpboxAccessToken"] = accessToken, ["ErpboxSendDocNumber"] = sendDocNumber.ToString(),
            }.ToString());
            return BrokerProxy.BrokerProxyFactory(StorePlatform.Erpbox);
        }

        public void Dispose()
        {
            settings.Dispose();
            host.Dispose();
            Directory.Delete(data, true);
        }

        [Fact]
        public void ImportsNewOrdersAndMarksThemWithTheDocumentNumber()
        {
            var erpbox = Connector(sendDocNumber: true);

            // Listing by status "1" picks only AL1, and its status name is looked up in
            // status.json.
            var listed = erpbox.GetOrderListCommand(new List<int>(), new List<string> { "1" }, 10).Orders;
            var order = erpbox.GetOrdersCommand(listed.Select(o => o.id).ToList(), null).Orders.Single();
            var bySubId = erpbox.GetOrdersBySubIdsCommand(new List<string> { "AL1", "AL9" }, null);
            // With the doc-number flag on, marking as imported writes notes1 back to the order as
            // its document number.
            erpbox.SetOrdersAsImportedCommand(new List<OrderImportFlag> { new OrderImportFlag { order_id = order.id, sub_id = order.sub_id, notes1 = "ZK 1/2026" } });

            Assert.Equal(new[] { "AL1" }, listed.Select(o => o.sub_id));
            Assert.Equal("Nowe", listed[0].Status.name);
            Assert.Equal(61.5m, order.total);
            Assert.Equal("Pobranie", order.payment_method);
            // The shipping item becomes a position without a symbol. The goods' net price of 20 is
            // the 24.6 gross divided by 1.23.
            Assert.Equal(new[] { "MLT-1", null }, order.Positions.Select(p => p.symbol));
            Assert.Equal(20m, order.Positions[0].Price.price_net);
            Assert.Equal("Kraków", order.CustomerShipping.city);
            Assert.Equal(order.id, bySubId.Orders.Single().id);
            // AL9 is not in the orders file, so its lookup fails with the API's 404 while AL1
            // still loads.
            Assert.Contains("404", bySubId.Errors.Single().error);
            // After the import mark, this connector no longer lists AL1. A new connector without
            // the flag still lists it and shows the document number that was written back.
            Assert.Empty(erpbox.GetOrderListCommand(new List<int>(), new List<string> { "1" }, 10).Orders);
            Assert.Equal("ZK 1/2026", Connector().GetOrderListCommand(new List<int>(), new List<string> { "1" }, 10).Orders.Single().document);
        }

        [Fact]
        public void StatusesPaymentsAndShippingMethodsComeFromTheMapsAndOrders()
        {
            var erpbox = Connector();

            Assert.Equal(new[] { "1:Nowe", "2:Wysłane" }, erpbox.GetOrderStatusesCommand().Statuses.Select(s => s.id + ":" + s.name));
            Assert.Equal(new[] { "1:Przelew", "2:Pobranie" }, erpbox.GetPaymentMethodsCommand().Payments.Select(s => s.id + ":" + s.name));
            // Shipping methods are gathered from the type-2 items across both orders, one from
            // each.
            Assert.Equal(new[] { "Kurier", "Paczkomat" }, erpbox.GetShippingMethodsCommand().ShippingMethods.Select(s => s.name));
        }

        [Fact]
        public void SetsStatusesKeepingOneAlreadySetAndFailingAnUnknownOne()
        {
            var erpbox = Connector();

            // AL2 already has status 2, and setting it again still succeeds. Status 9 is not in
            // status.json, so that flag fails.
            var results = erpbox.SetOrderStatusCommand(new List<OrderStatusFlag> {
                new OrderStatusFlag { order_id = 1, sub_id = "AL1", status = "2" },
                new OrderStatusFlag { order_id = 2, sub_id = "AL2", status = "2" },
                new OrderStatusFlag { order_id = 3, sub_id = "AL2", status = "9" } }).Results;

            Assert.Equal(new[] { true, true, false }, results.Select(r => r.success));
            Assert.Contains("Unknown status 9", results[2].message);
            // Both orders now have status 2, which shows that AL1's change reached the server.
            Assert.Equal(2, erpbox.GetOrderListCommand(new List<int>(), new List<string> { "2" }, 10).Orders.Count);
        }

        [Fact]
        public void ShippingNumberAndInvoiceGoOnTheOrder()
        {
            var erpbox = Connector();

            var shipped = erpbox.SetOrderShippingNumber(1, "AL1", "TRK1", "7");
            // The invoice bytes are only a PDF header. AL9 has no order, so its upload fails while
            // AL1's succeeds.
            var uploaded = erpbox.UploadInvoicesCommand(new List<OrderInvoice> {
                new OrderInvoice { sub_id = "AL1", local_invoice_number = "FV 1/2026", pdfInvoce = Encoding.ASCII.GetBytes("%PDF-1.4") },
                new OrderInvoice { sub_id = "AL9", local_invoice_number = "FV 2/2026", pdfInvoce = Encoding.ASCII.GetBytes("%PDF-1.4") } }).Results;

            Assert.True(shipped.success);
            Assert.Equal(new[] { true, false }, uploaded.Select(r => r.success));
            // The uploaded invoice number becomes AL1's document.
            Assert.Equal("FV 1/2026", erpbox.GetOrderListCommand(new List<int>(), new List<string> { "1" }, 10).Orders.Single().document);
            // A direct GET with the issued bearer token reads the stored order, so the tracking
            // check bypasses the broker's own parsing.
            var web = new WebClient { Encoding = Encoding.UTF8 };
            web.Headers[HttpRequestHeader.Authorization] = "Bearer T0";
            Assert.Equal("TRK1", (string)JObject.Parse(web.DownloadString(host.Url("erpbox") + "rest/api/orders/AL1/"))["orderShipments"][0]["tracking"]);
            // An empty tracking number is rejected with an exception whose message mentions
            // tracking.
            Assert.Contains("tracking", Assert.Throws<Exception>(() => erpbox.SetOrderShippingNumber(1, "AL1", "", null)).Message);
            // The order URL is the configured endpoint plus the order detail path and the sub id.
            Assert.Equal(host.Url("erpbox") + "order/order/detail/AL1", erpbox.GetOrderUrl(1, "AL1"));
        }

        [Fact]
        public void ListsGetsCreatesAndUpdatesProductsBySymbol()
        {
            var erpbox = Connector();

            var list = erpbox.GetProductsListCommand(0, false).ProductListItem;
            var created = erpbox.CreateProductsCommand(new List<Product> {
                new Product { local_id = 5, symbol = "SRB-3", name = "Śrubokręt", quantity = 4, Price = new Price { price_gross = 9.99m, vat_rate = 23 } } }, null, null, null).Results.Single();
            // Symbols match regardless of case, so mlt-1 updates product 1, while BRAK matches
            // nothing and fails.
            var updated = erpbox.UpdateProductsCommand(new List<Product> {
                new Product { local_id = 1, symbol = "mlt-1", quantity = 7, Price = new Price { price_gross = 30, vat_rate = 23 } },
                new Product { local_id = 9, symbol = "BRAK" } }, null, null, false, false, true, true, false, false, false, false, false, false, false, false, false, null).Results;
            // Product 3 reads back the created values and product 1 the updated quantity 7 and
            // gross 30. The id 99 in the second list comes back as the only error.
            var products = erpbox.GetProductsCommand(new List<long> { 1, 3 }, new List<long> { 99 }, false, false, 0);

            Assert.Equal(new[] { "MLT-1:True", "KLC-2:False" }, list.Select(p => p.symbol + ":" + p.is_checked));
            // The created product's message is its new id, 3, the next after the two seeded
            // products.
            Assert.Equal("3", created.message);
            // The results list the failed update first and the successful one after it.
            Assert.Equal(new[] { "9:False", "1:True" }, updated.Select(r => r.id + ":" + r.success));
            Assert.Equal(new[] { Tuple.Create("Młotek", 7m, 30m), Tuple.Create("Śrubokręt", 4m, 9.99m) }, products.Products.Select(p => Tuple.Create(p.name, p.quantity.Value, p.Price.price_gross)));
            Assert.Equal(99, products.Errors.Single().id);
            // Creating a product without a name fails with a message that mentions the name.
            Assert.Contains("name", erpbox.CreateProductsCommand(new List<Product> { new Product { local_id = 6, symbol = "X" } }, null, null, null).Results.Single().message);
            Assert.Equal(new[] { "1:0", "2:1" }, erpbox.GetCategoriesCommand(0).Categories.Select(c => c.id + ":" + c.parent_id));
        }

        [Fact]
        public void RefreshedTokensAreWhatTheNextCallsUse()
        {
            var erpbox = Connector(accessToken: "OLD");
            // Called by reflection on the proxy's runtime type; GetMethod given only a name finds
            // public methods only.
            var refresh = erpbox.GetType().GetMethod("RefreshToken");

            // The stored access token is unknown to the server, so calls fail with 401 until a
            // refresh.
            Assert.Contains("401", Assert.Throws<Exception>(() => erpbox.GetOrderStatusesCommand()).Message);
            // Each refresh returns a string array and, as the next call shows, replaces the token
            // that later calls use.
            var first = (string[])refresh.Invoke(erpbox, null);
            Assert.Equal(2, erpbox.GetPaymentMethodsCommand().Payments.Count);
            var second = (string[])refresh.Invoke(erpbox, null);
            // A second refresh must yield different values, and calls still succeed with them.
            Assert.NotEqual(first, second);
            Assert.Equal(2, erpbox.GetOrderStatusesCommand().Statuses.Count);
        }

        [Fact]
        public void WrongClientSecretGetsTheApisAnswer()
        {
            var erpbox = Connector(secret: "ZLE");

            // Invoke wraps the thrown exception in TargetInvocationException, so the API's answer
            // is read from InnerException.
            var ex = Assert.Throws<System.Reflection.TargetInvocationException>(() => erpbox.GetType().GetMethod("RefreshToken").Invoke(erpbox, null));
            Assert.Equal("(401) Unauthorized: Invalid client credentials", ex.InnerException.Message);
        }
    }
}
