/*
 * Runs the IAI connector of BrokerProxy end to end against a stub HTTP host seeded with JSON
 * files, covering order listing and reading, dictionaries, status and import write-back, invoice
 * upload, stock updates and login. Each test instance gets its own temp folder and host. Connector
 * rewrites the shared settings file before it asks BrokerProxyFactory for a proxy, so the options
 * passed to it apply to the proxy it returns. Stock reads quantities straight from the stub's
 * stock gate without going through the proxy, so stock writes are checked by an independent read.
 * Dispose releases the settings object and the host, then deletes the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Broker.BrokerTypes;
using Broker.Tests.BrokerTypes;
using Newtonsoft.Json.Linq;
using Stubs;
using Xunit;

namespace Broker.Tests.IAI
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time; every class in the Settings collection
    /// writes the same file at SOLVONIX_Broker.Settings.FilePath, so they must not overlap.
    /// </summary>
    [Collection("Settings")]
    public class IAITests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a fresh folder name and
        /// fresh seed files.
        /// </summary>
        readonly string data = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        readonly StubHost host;
        readonly SettingsFile settings;

        // Starts the IAI stand-in with one API user, two orders (allegro and ebay) and two products in stock 1.
        public IAITests()
        {
            var dir = Path.Combine(data, "iai");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "users.json"), @"[{""userLogin"": ""api"", ""password"": ""secret""}]");
            File.WriteAllText(Path.Combine(dir, "orders.json"), @"[
                {""orderId"": ""s-7"", ""orderSerialNumber"": 7, ""orderDetails"": {""orderStatus"": ""new"", ""orderAddDate"": ""2026-03-01 10:00:00"", ""apiFlag"": ""none"",
                  ""payments"": {""orderPaymentType"": ""cash_on_delivery"", ""orderCurrency"": {""currencyId"": ""PLN"", ""orderProductsCost"": 100, ""orderDeliveryCost"": 15, ""orderPayformCost"": 2, ""orderInsuranceCost"": 3}},
                  ""prepaids"": [{""paymentStatus"": ""n"", ""payformName"": ""Przelew""}, {""paymentStatus"": ""y"", ""payformName"": ""Przelewy24""}], ""dispatch"": {""courierName"": ""InPost""},
                  ""productsResults"": [{""productId"": 1, ""productCode"": ""A-1"", ""productSizeCodeExternal"": ""ERP-1"", ""productName"": ""Kubek"", ""productQuantity"": 2, ""productOrderPrice"": 50, ""productVat"": 23}],
                  ""orderSourceResults"": {""auctionsServiceName"": ""allegro""}},
                 ""clientResult"": {""clientAccount"": {""clientId"": 11, ""clientEmail"": ""jan@example.pl""}, ""clientBillingAddress"": {""clientFirstName"": ""Jan"", ""clientLastName"": ""Nowak""}, ""clientDeliveryAddress"": {""clientDeliveryAddressCity"": ""Kraków""}}},
                {""orderId"": ""s-8"", ""orderSerialNumber"": 8, ""orderDetails"": {""orderStatus"": ""finished"", ""orderAddDate"": ""2026-03-02"", ""apiFlag"": ""none"",
                  ""payments"": {""orderPaymentType"": ""prepaid"", ""orderCurrency"": {""currencyId"": ""EUR"", ""orderProductsCost"": 30}}, ""dispatch"": {""courierName"": ""DPD""},
                  ""productsResults"": [], ""orderSourceResults"": {""auctionsServiceName"": ""ebay""}},
                 ""clientResult"": {""clientAccount"": {""clientId"": 12, ""clientEmail"": ""ola@example.pl""}, ""clientBillingAddress"": {""clientFirstName"": ""Ola"", ""clientLastName"": ""Lis""}, ""clientDeliveryAddress"": {}}}]");
            File.WriteAllText(Path.Combine(dir, "products.json"), @"[
                {""productId"": 1, ""sizes"": [{""sizeId"": ""uniw"", ""index"": ""A-1"", ""codeExtern"": ""ERP-1"", ""stocks"": [{""stock_id"": 1, ""productSizeQuantity"": 5}]}]},
                {""productId"": 2, ""sizes"": [{""sizeId"": ""M"", ""index"": ""B-2"", ""codeExtern"": ""ERP-2"", ""stocks"": [{""stock_id"": 1, ""productSizeQuantity"": 4}]}]}]");
            // The host is created only after all seed files exist under the data folder it is
            // given.
            host = new StubHost(0, data);
            settings = new SettingsFile();
        }

        /// <summary>
        /// The settings JSON is built by concatenation, so password is inserted unescaped and more
        /// is spliced in just before the closing brace; more must therefore start with a comma and
        /// hold complete JSON members.
        /// </summary>
        BrokerProxy Connector(string password = "secret", string more = "")
        {
            File.WriteAllText(SOLVONIX_Broker.Settings.FilePath, "{\"IAI_ShopUrl\": \"" + host.Url("iai") + "\", \"IAI_UserName\": \"api\", \"IAI_Password\": \"" + password + "\", \"IAI_StockId\": \"1\"" + more + "}");
            return BrokerProxy.BrokerProxyFactory(StorePlatform.IAI);
        }

        /// <summary>
        /// The data folder is deleted last, after the host that was given it has been disposed.
        /// </summary>
        public void Dispose()
        {
            settings.Dispose();
            host.Dispose();
            Directory.Delete(data, true);
        }

        /// <summary>
        /// Lower-case hex of the SHA-1 of the UTF-8 bytes, always 40 characters.
        /// </summary>
        static string Sha1(string s) => string.Concat(SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes(s)).Select(b => b.ToString("x2")));

        // The stock quantities of products 1 and 2, read from the stand-in's stock gate.
        decimal[] Stock()
        {
            // The key is the SHA-1 of today's local date as yyyyMMdd followed by the SHA-1 hex of
            // the password, so it depends on the machine's date when the call is made.
            var request = new JObject
            {
                ["authenticate"] = new JObject { ["userLogin"] = "api", ["authenticateKey"] = Sha1(DateTime.Now.ToString("yyyyMMdd") + Sha1("secret")) },
                ["params"] = JObject.Parse(@"{""stockId"": 1, ""products"": [{""productId"": 1, ""sizeId"": ""uniw""}, {""productId"": 2, ""sizeId"": ""M""}]}")
            };
            // The test that calls this expects the quantities back in the order the products were
            // asked for: product 1, then product 2.
            var answer = new WebClient().UploadString(host.Url("iai") + "api/?gate=productsStocks/get/107/json", request.ToString());
            return JObject.Parse(answer)["Results"].Select(r => (decimal)r["quantity"]).ToArray();
        }

        [Fact]
        public void OrderListTakesTheStatusesTheLimitAndTheSourceFilter()
        {
            // Same statuses with limits 10 and 1, then a third proxy whose source filter setting
            // is a JSON object written as an escaped string inside the settings JSON.
            var both = Connector().GetOrderListCommand(new List<int>(), new List<string> { "new", "finished" }, 10).Orders;
            var first = Connector().GetOrderListCommand(new List<int>(), new List<string> { "new", "finished" }, 1).Orders;
            var ebay = Connector(more: ", \"IAI_OrderSourceFilter\": \"{\\\"id\\\": \\\"ebay\\\", \\\"name\\\": \\\"ebay\\\"}\"").GetOrderListCommand(new List<int>(), new List<string> { "new", "finished" }, 10).Orders;

            Assert.Equal(new[] { 7L, 8L }, both.Select(o => o.id));
            Assert.Equal("Jan Nowak (jan@example.pl)", both[0].customer_name);
            // Total 120 = products 100 + delivery 15 + payform 2 + insurance 3 of order 7.
            Assert.Equal(120m, both[0].total);
            // The raw status finished comes back under the broker's display name, not the shop's
            // code.
            Assert.Equal("Wysłane", both[1].Status.name);
            // With limit 1 only the first order, serial 7, is kept.
            Assert.Equal(new[] { 7L }, first.Select(o => o.id));
            // Only order 8 has the auctionsServiceName that matches the filter id.
            Assert.Equal(new[] { 8L }, ebay.Select(o => o.id));
        }

        [Fact]
        public void OrderIsReadWithItsPaymentPositionsAndSource()
        {
            var order = Connector().GetOrdersCommand(new List<long> { 7 }, null).Orders.Single();

            // The payment method is taken from the prepaid whose paymentStatus is y, not from the
            // first prepaid.
            Assert.Equal("Przelewy24", order.payment_method);
            Assert.Equal("allegro", order.order_source);
            Assert.Equal("Kraków", order.CustomerShipping.city);
            // The product position takes its symbol from productSizeCodeExternal; the two
            // non-product positions that follow have no symbol.
            Assert.Equal(new[] { "ERP-1", null, null }, order.Positions.Select(p => p.symbol));
            // Delivery cost 15 is its own position, and the last position is 5 = payform cost 2 +
            // insurance cost 3.
            Assert.Equal(new[] { 50m, 15m, 5m }, order.Positions.Select(p => p.Price.price_gross));
        }

        [Fact]
        public void DictionariesComeFromTheStatusesAndTheOrders()
        {
            var iai = Connector();

            // finished_ext is on no seeded order, so the status list does not come only from the
            // orders.
            Assert.Contains(iai.GetOrderStatusesCommand().Statuses, s => s.id == "finished_ext");
            // One payment entry per order in order: order 7 gives its first prepaid's name, and
            // order 8, which has no prepaids, gives its orderPaymentType.
            Assert.Equal(new[] { "Przelew", "prepaid" }, iai.GetPaymentMethodsCommand().Payments.Select(p => p.id));
            Assert.Equal(new[] { "InPost", "DPD" }, iai.GetShippingMethodsCommand().ShippingMethods.Select(p => p.id));
        }

        [Fact]
        public void StatusAndImportFlagWithNoteShowOnTheNextRead()
        {
            var iai = Connector();

            // Order 99 is not in the seed, so its flag fails while order 8's succeeds.
            var status = iai.SetOrderStatusCommand(new List<OrderStatusFlag> { new OrderStatusFlag { order_id = 8, status = "packed" }, new OrderStatusFlag { order_id = 99, status = "packed" } });
            var imported = iai.SetOrdersAsImportedCommand(new List<OrderImportFlag> { new OrderImportFlag { order_id = 7, notes1 = "ZK 1/2026" } });

            Assert.Equal(new[] { true, false }, status.Results.Select(r => r.success));
            // The success message is the display name of the new status.
            Assert.Equal("W trakcie kompletowania", status.Results[0].message);
            Assert.True(imported.Results.Single().success);
            // Order 8 is now packed, so both orders match new or packed; order 7 carries the
            // import flag and its note as document, and order 8 has neither.
            var orders = iai.GetOrderListCommand(new List<int>(), new List<string> { "new", "packed" }, 10).Orders;
            Assert.Equal(new[] { true, false }, orders.Select(o => o.imported));
            Assert.Equal(new[] { "ZK 1/2026", "" }, orders.Select(o => o.document));
            Assert.Equal("packed", orders[1].Status.id);
        }

        [Fact]
        public void InvoiceGoesOnItsOrder()
        {
            var pdf = Encoding.ASCII.GetBytes("%PDF-1.4");
            // Order 9 does not exist, so its result fails and names the id.
            var results = Connector().UploadInvoicesCommand(new List<OrderInvoice>
            {
                new OrderInvoice { order_id = 7, local_invoice_number = "FV 1/2026", pdfInvoce = pdf },
                new OrderInvoice { order_id = 9, local_invoice_number = "FV 2/2026", pdfInvoce = pdf }
            }).Results;

            Assert.True(results[0].success);
            Assert.False(results[1].success);
            Assert.Contains("9", results[1].message);
        }

        [Fact]
        public void StockIsSetByQuantityOrByDocuments()
        {
            var products = new List<Product>
            {
                new Product { local_id = 1, symbol = "A-1", quantity = 7 },
                new Product { local_id = 2, symbol = "B-2", quantity = 1 },
                new Product { local_id = 3, symbol = "X-9", quantity = 1 }
            };
            // In quantity mode products are matched on symbol against the size index, so A-1 and
            // B-2 are found and X-9 is not; the one true flag is in the same place in both calls.
            var byQuantity = Connector().UpdateProductsCommand(products, null, null, false, false, false, true, false, false, false, false, false, false, false, false, false, null).Results;
            var quantities = Stock();
            // For the second pass the symbols become the codeExtern values, because IdFieldShop
            // SizeCodeExternal makes the match on that field, and the stock update mode is
            // switched to ByDocuments.
            products[0].symbol = "ERP-1";
            products[0].quantity = 10;
            products[1].symbol = "ERP-2";
            products[1].quantity = 0;
            // Take(2) leaves out X-9, which has no match in either mode.
            var byDocuments = Connector(more: ", \"IdFieldShop\": \"SizeCodeExternal\", \"IAI_StockUpdateMode\": \"{\\\"id\\\": \\\"ByDocuments\\\", \\\"name\\\": \\\"\\\"}\"")
                .UpdateProductsCommand(products.Take(2).ToList(), null, null, false, false, false, true, false, false, false, false, false, false, false, false, false, null).Results;

            Assert.Equal(new[] { 1L, 2L }, byQuantity.Where(r => r.success).Select(r => r.id).OrderBy(i => i));
            Assert.Contains("X-9", byQuantity.Single(r => r.id == 3).message);
            // The first read shows quantities 7 and 1, written by the quantity pass, in place of
            // the seeded 5 and 4.
            Assert.Equal(new[] { 7m, 1m }, quantities);
            Assert.All(byDocuments, r => Assert.True(r.success));
            // After the document pass the stock reads 10 and 0, the second product brought down to
            // zero.
            Assert.Equal(new[] { 10m, 0m }, Stock());
        }

        [Fact]
        public void TestReadsTheShopAndAWrongPasswordIsRefused()
        {
            Assert.Equal("IAI", Connector().TestCommand().StoreName);
            // A password that does not match users.json makes TestCommand throw, and the message
            // carries the marker [1].
            var ex = Assert.Throws<Exception>(() => Connector("wrong").TestCommand());
            Assert.Contains("[1]", ex.Message);
        }
    }
}
