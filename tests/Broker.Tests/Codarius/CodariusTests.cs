/*
 * Runs the Codarius connector against a StubHost that serves JSON files from a temporary directory
 * each test instance makes and deletes. Connector writes the service URL and credentials into the
 * test's settings file and builds the connector through the factory. The tests check orders,
 * statuses, payment methods, taxons, product reads, creation and updates. Amounts in the files are
 * in cents and come back divided by 100. Variant reads what the host stores directly, to see what
 * the connector wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Broker.BrokerTypes;
using Broker.Tests.BrokerTypes;
using Newtonsoft.Json.Linq;
using Stubs;
using Xunit;

namespace Broker.Tests.Codarius
{
    [Collection("Settings")]
    public class CodariusTests : IDisposable
    {
        /// <summary>
        /// Each instance gets a new directory, and xUnit builds a new instance for every test, so
        /// no test sees another's files.
        /// </summary>
        readonly string data = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        readonly StubHost host;
        readonly SettingsFile settings;

        // Starts the Codarius stand-in with two orders, two products with their variants, two tax rates (gross and net), taxons,
        // payment methods and the API user.
        public CodariusTests()
        {
            // The folder carries the same name that host.Url is asked for.
            var dir = Path.Combine(data, "codarius");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "users.json"), @"[{""username"": ""api"", ""password"": ""tajne""}]");
            // VAT23 counts as included in the price, so 2460 cents is gross 24.60 and net 20.00.
            // VAT8 does not, so 1000 cents is net 10.00 and gross 10.80.
            File.WriteAllText(Path.Combine(dir, "tax-rates.json"), @"[{""code"": ""VAT23"", ""amount"": 0.23, ""includedInPrice"": true},
                {""code"": ""VAT8"", ""amount"": 0.08, ""includedInPrice"": false}]");
            // Taxon 2 names 1 as its parent, giving "2:1"; taxon 1 has none and reports 0.
            File.WriteAllText(Path.Combine(dir, "taxons.json"), @"[{""id"": 1, ""code"": ""1"", ""name"": ""Kuchnia""}, {""id"": 2, ""code"": ""2"", ""name"": ""Kubki"", ""parent"": {""id"": 1}}]");
            File.WriteAllText(Path.Combine(dir, "payment-methods.json"), @"[{""code"": ""bank_transfer"", ""translations"": {""pl_PL"": {""name"": ""Przelew""}}}]");
            File.WriteAllText(Path.Combine(dir, "products.json"), @"[
                {""id"": 1, ""code"": ""KUB-1"", ""name"": ""Kubek"", ""translations"": {""pl_PL"": {""description"": ""Kubek 300 ml""}}, ""images"": [], ""attributes"": [{""name"": ""Kolor"", ""value"": [""biały""]}]},
                {""id"": 2, ""code"": ""TAL-1"", ""name"": ""Talerz"", ""translations"": {}, ""images"": []}]");
            File.WriteAllText(Path.Combine(dir, "variants.json"), @"[
                {""id"": 11, ""code"": ""KUB-1"", ""productCode"": ""KUB-1"", ""taxCategory"": {""code"": ""VAT23""}, ""channelPricings"": {""PL_WEB"": {""price"": 2460}}, ""onHand"": 5},
                {""id"": 12, ""code"": ""TAL-1"", ""productCode"": ""TAL-1"", ""taxCategory"": {""code"": ""VAT8""}, ""channelPricings"": {""PL_WEB"": {""price"": 1000}}, ""onHand"": 3}]");
            // Order 101 has one item of 2 × 2460 = 4920 cents. Its shipping adjustment of 1500 and
            // promotion of -500 become positions of their own.
            File.WriteAllText(Path.Combine(dir, "orders.json"), @"[
                {""id"": 101, ""number"": ""000101"", ""state"": ""new"", ""currencyCode"": ""PLN"", ""itemsTotal"": 4920, ""shippingAddress"": {""firstName"": ""Jan"", ""lastName"": ""Nowak""},
                 ""customer"": {""id"": 7, ""email"": ""jan@example.com""}, ""payments"": [{""method"": {""code"": ""bank_transfer""}}],
                 ""items"": [{""id"": 1001, ""quantity"": 2, ""total"": 4920, ""variant"": {""id"": 11, ""code"": ""KUB-1"", ""channelPricings"": {""PL_WEB"": {""price"": 2460}}}}],
                 ""adjustments"": [{""id"": 501, ""type"": ""shipping"", ""label"": ""Kurier"", ""amount"": 1500}, {""id"": 502, ""type"": ""order_promotion"", ""label"": ""Rabat"", ""amount"": -500}]},
                {""id"": 102, ""number"": ""000102"", ""state"": ""fulfilled"", ""currencyCode"": ""PLN"", ""itemsTotal"": 1080, ""shippingAddress"": {""firstName"": ""Anna"", ""lastName"": ""Kowalska""},
                 ""customer"": {""id"": 8, ""email"": ""anna@example.com""}, ""payments"": [{""method"": {""code"": ""bank_transfer""}}], ""items"": [], ""adjustments"": []}]");
            host = new StubHost(0, data);
            // Created without JSON, so no file exists until Connector writes one.
            settings = new SettingsFile();
        }

        BrokerProxy Connector(string password = "tajne")
        {
            // Rewrites the whole file on each call, so the password given applies to the connector
            // built right after.
            File.WriteAllText(SOLVONIX_Broker.Settings.FilePath, new JObject { ["Codarius_ServiceUrl"] = host.Url("codarius"), ["Codarius_Username"] = "api", ["Codarius_Password"] = password }.ToString());
            return BrokerProxy.BrokerProxyFactory(StorePlatform.Codarius);
        }

        public void Dispose()
        {
            // Settings are restored first, then the host is stopped before its directory is
            // deleted.
            settings.Dispose();
            host.Dispose();
            Directory.Delete(data, true);
        }

        [Fact]
        public void ListsOrdersInTheStatesAskedUpToTheLimit()
        {
            var codarius = Connector();
            var statuses = codarius.GetOrderStatusesCommand().Statuses.Select(s => s.id).ToList();

            // Statuses come in this order and include cancelled, which no order has.
            Assert.Equal(new[] { "new", "fulfilled", "cancelled" }, statuses);
            Assert.Equal(new[] { 101L }, codarius.GetOrderListCommand(new List<int>(), new List<string> { "new" }, 10).Orders.Select(o => o.id));
            Assert.Equal(2, codarius.GetOrderListCommand(new List<int>(), statuses, 10).Orders.Count);
            // A limit of 1 keeps just order 101, whose total of 4920 cents reads as 49.20.
            var first = codarius.GetOrderListCommand(new List<int>(), statuses, 1).Orders.Single();
            // The name joins the shipping first and last name with the customer's email in
            // brackets.
            Assert.Equal("Jan Nowak (jan@example.com)", first.customer_name);
            Assert.Equal(49.20m, first.total);
        }

        [Fact]
        public void ReadsAnOrdersPositionsFromCents()
        {
            // The unknown id 999 does not stop order 101 from being read; it turns into an error
            // entry carrying the HTTP 404.
            var result = Connector().GetOrdersCommand(new List<long> { 101, 999 }, null);

            var order = result.Orders.Single();
            Assert.Equal("bank_transfer", order.payment_method);
            // The item comes first, then the shipping and promotion adjustments, which have no
            // symbol.
            Assert.Equal(new[] { "KUB-1", null, null }, order.Positions.Select(p => p.symbol));
            // Each uses the unit price, not the line total: 2460 gives 24.60, 1500 gives 15.00 and
            // -500 gives -5.00.
            Assert.Equal(new[] { 24.60m, 15.00m, -5.00m }, order.Positions.Select(p => p.Price.price_gross));
            // Net follows from 24.60 gross at 23%: 24.60 / 1.23 = 20.00.
            Assert.Equal(20.00m, order.Positions[0].Price.price_net);
            Assert.Equal(24.60m, order.Positions[0].OriginalPrice.price_gross);
            Assert.Equal(999, result.Errors.Single().id);
            Assert.Contains("404", result.Errors.Single().error);
        }

        [Fact]
        public void ReadsPaymentMethodsAndTaxons()
        {
            var codarius = Connector();

            Assert.Equal("Przelew", codarius.GetPaymentMethodsCommand().Payments.Single(p => p.id == "bank_transfer").name);
            Assert.Equal(new[] { "1:0", "2:1" }, codarius.GetCategoriesCommand(0).Categories.Select(c => c.id + ":" + c.parent_id));
        }

        [Fact]
        public void ReadsListedProductsWithPricesByTheirTaxRate()
        {
            var codarius = Connector();

            Assert.Equal(new[] { "KUB-1", "TAL-1" }, codarius.GetProductsListCommand(0, false).ProductListItem.Select(p => p.symbol));
            // Product ids 1 and 2 exist. Id 99 does not, so it lands in Errors while the other two
            // are still returned.
            var result = codarius.GetProductsCommand(new List<long> { 1, 2, 99 }, new List<long>(), true, false, 0);

            Assert.Equal(new[] { 24.60m, 10.80m }, result.Products.Select(p => p.Price.price_gross));
            Assert.Equal(new[] { 20.00m, 10.00m }, result.Products.Select(p => p.Price.price_net));
            Assert.Equal("Kubek 300 ml", result.Products[0].description);
            // An attribute's id is its name, and its name is its first value.
            Assert.Equal("biały", result.Products[0].attributes.Single(a => a.id == "Kolor").name);
            Assert.Equal(99, result.Errors.Single().id);
        }

        [Fact]
        public void CreatesAProductWithItsVariant()
        {
            var codarius = Connector();
            // The first product has a 23% rate that matches VAT23. No stored tax rate is 5%, so
            // the second fails with that rate in its message.
            var created = codarius.CreateProductsCommand(new List<Product>
            {
                new Product { local_id = 5, symbol = "DZB-1", name = "Dzbanek", enabled = true, quantity = 4, ean = "590123", categories = new List<int> { 2 },
                    Price = new Price { price_net = 40, price_gross = 49.20m, vat_rate = 23 } },
                new Product { local_id = 6, symbol = "X-1", name = "X", Price = new Price { price_gross = 1.05m, vat_rate = 5 } },
            }, null, new List<IndividualPrice>(), null).Results;

            Assert.Equal(new[] { true, false }, created.Select(r => r.success));
            Assert.Contains("5%", created[1].message);
            // A successful result carries the new product id as its message.
            var id = long.Parse(created[0].message);
            Assert.Contains(codarius.GetProductsListCommand(0, false).ProductListItem, p => p.id == id && p.symbol == "DZB-1");
            var product = codarius.GetProductsCommand(new List<long> { id }, new List<long>(), true, true, 0).Products.Single();
            Assert.Equal(49.20m, product.Price.price_gross);
            Assert.Empty(product.image_urls);
            Assert.Equal("590123", product.ean);
            // The variant's stock is set from the product quantity.
            Assert.Equal(4, (int)Variant("DZB-1")["onHand"]);
        }

        [Fact]
        public void UpdatesPriceAndQuantity()
        {
            var codarius = Connector();
            // KUB-1 gets gross 10.80 at 8%, which maps to VAT8. Since VAT8 is not included in the
            // price, the stored price is the net 10.00, kept as 1000 cents. NOPE has no variant
            // and fails with 404.
            var results = codarius.UpdateProductsCommand(new List<Product>
            {
                new Product { local_id = 1, symbol = "KUB-1", quantity = 9, Price = new Price { price_net = 10, price_gross = 10.80m, vat_rate = 8 } },
                new Product { local_id = 9, symbol = "NOPE", quantity = 1, Price = new Price { price_gross = 1, vat_rate = 23 } },
            }, null, new List<IndividualPrice>(), false, false, true, true, false, false, false, false, false, false, false, false, false, new List<int>()).Results;

            Assert.Equal(new[] { true, false }, results.Select(r => r.success));
            Assert.Contains("404", results[1].message);
            var variant = Variant("KUB-1");
            Assert.Equal(1000, (int)variant["channelPricings"]["PL_WEB"]["price"]);
            Assert.Equal("VAT8", (string)variant["taxCategory"]["code"]);
            Assert.Equal(9, (int)variant["onHand"]);
        }

        [Fact]
        public void WrongPasswordFailsWithTheTokenAnswer()
        {
            // A wrong password fails at the token request, and the exception message carries the
            // token endpoint's error text.
            var ex = Assert.Throws<Exception>(() => Connector("zle").GetOrderListCommand(new List<int>(), new List<string> { "new" }, 10));
            Assert.Contains("invalid_grant", ex.Message);
        }

        // The variant as the stand-in keeps it, read with a token of the API user.
        JObject Variant(string code)
        {
            // Posts a password grant as form data to the token endpoint, then reads the variant
            // with the bearer token. Product and variant share the same code here.
            using (var web = new WebClient())
            {
                web.Headers["Content-Type"] = "application/x-www-form-urlencoded";
                var token = (string)JObject.Parse(web.UploadString(host.Url("codarius") + "api/oauth/v2/token", "grant_type=password&username=api&password=tajne"))["access_token"];
                web.Headers["Authorization"] = "Bearer " + token;
                return JObject.Parse(web.DownloadString(host.Url("codarius") + "api/v1/products/" + code + "/variants/" + code));
            }
        }
    }
}
