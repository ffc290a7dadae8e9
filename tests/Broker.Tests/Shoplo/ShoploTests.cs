/*
 * Runs the Shoplo connector end to end against a StubHost, which is given a fresh temporary
 * directory of JSON files written by the constructor. Each test builds a proxy with Connector,
 * drives one command and checks the mapped result. Tests often read the change back through a
 * second command to see that the shop stored it. Amounts in the files are asserted as hundredths,
 * so price_after_discount 13000 comes back as a total of 130. Dispose stops the host and removes
 * the directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Broker.BrokerTypes;
using Broker.Tests.BrokerTypes;
using Newtonsoft.Json.Linq;
using Stubs;
using Xunit;

namespace Broker.Tests.Shoplo
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another. This class shares the Settings
    /// collection with SkyshopTests because Connector overwrites the one file at Settings.FilePath.
    /// </summary>
    [Collection("Settings")]
    public class ShoploTests : IDisposable
    {
        /// <summary>
        /// Each instance gets a new folder, and xUnit makes a new instance for every test, so a
        /// status change or a created product in one test never reaches another.
        /// </summary>
        readonly string data = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        readonly StubHost host;
        readonly SettingsFile settings;

        // Starts the Shoplo stand-in with one application key and token, three statuses, two orders (501 new, with a
        // note and a discount; 502 sent) and two products (11 with one variant, 12 with two, their colour a property).
        public ShoploTests()
        {
            // The subfolder name matches the name passed to host.Url in Connector.
            var dir = Path.Combine(data, "shoplo");
            Directory.CreateDirectory(dir);
            // These four values must equal what Connector writes. WrongTokenSecretFailsWith401
            // changes only the token secret to get a mismatch.
            File.WriteAllText(Path.Combine(dir, "credentials.json"), @"[{""consumer_key"": ""CK"", ""consumer_secret"": ""CS"", ""token"": ""TK"", ""token_secret"": ""TS""}]");
            // There is no status 9, which the status test relies on to see a refusal.
            File.WriteAllText(Path.Combine(dir, "order_statuses.json"), @"[{""id"": 1, ""name"": ""Nowe""}, {""id"": 2, ""name"": ""W realizacji""}, {""id"": 3, ""name"": ""Wysłane""}]");
            File.WriteAllText(Path.Combine(dir, "payments.json"), @"[{""id"": 1, ""name"": ""Przelew""}, {""id"": 2, ""name"": ""Pobranie""}]");
            // Category 5 sits under 4, and 4 has parent 0.
            File.WriteAllText(Path.Combine(dir, "categories.json"), @"[{""id"": 5, ""parent"": 4, ""name"": ""Kuchnia"", ""pos"": 2}, {""id"": 4, ""parent"": 0, ""name"": ""Dom"", ""pos"": 1}]");
            // Order 501 carries the figures most asserts trace. One line of 2 at 6000 gives 120,
            // and delivery 1500 gives 15. Price 13500 less price_after_discount 13000 gives a
            // discount of 5, and the total is 130. A gross 6000 with tax 23 gives a net of 48.78,
            // which matches price_tax 1122.
            File.WriteAllText(Path.Combine(dir, "orders.json"), @"[
                {""id"": 501, ""order_number"": ""SH/501"", ""order_status"": ""1"", ""created_at"": ""2026-01-05 10:00:00"", ""notes"": ""Proszę o fakturę"",
                 ""price"": ""13500"", ""price_after_discount"": ""13000"", ""delivery_name"": ""Kurier"", ""delivery_price"": ""1500"",
                 ""customer"": {""id"": ""71"", ""email"": ""jan@example.com"", ""full_name"": ""Jan Nowak""},
                 ""billing_address"": {""name"": ""Nowak sp. z o.o."", ""tax_id"": ""5250001009""}, ""shipping_address"": {""name"": ""Jan Nowak"", ""city"": ""Warszawa""},
                 ""order_items"": [{""id"": 9001, ""product_id"": 11, ""variant_id"": 111, ""sku"": ""KUB-1"", ""quantity"": ""2"", ""price"": ""6000"", ""tax"": ""23"", ""price_tax"": ""1122""}]},
                {""id"": 502, ""order_number"": ""SH/502"", ""order_status"": ""3"", ""created_at"": ""2026-01-06 11:30:00"", ""price"": ""4000"", ""price_after_discount"": ""4000"",
                 ""delivery_name"": ""Paczkomat"", ""customer"": {""full_name"": ""Ewa Kowalska""}, ""shipping_address"": {}, ""order_items"": []}]");
            // Product 11 has one variant and product 12 has two. The variant_properties entry at
            // pos 1 pairs with each variant's property_name_1, which the tests read back as an
            // attribute.
            File.WriteAllText(Path.Combine(dir, "products.json"), @"[
                {""id"": 11, ""name"": ""Kubek"", ""description"": ""Kubek 300 ml"", ""tax"": ""23"", ""categories"": [{""id"": 5}], ""images"": [],
                 ""variants"": [{""id"": 111, ""product_id"": 11, ""sku"": ""KUB-1"", ""barcode"": ""5900000000011"", ""price"": ""3000"", ""quantity"": ""10""}]},
                {""id"": 12, ""name"": ""Talerz"", ""tax"": ""23"", ""variant_properties"": [{""name"": ""Kolor"", ""pos"": 1}], ""variants"": [
                    {""id"": 121, ""product_id"": 12, ""sku"": ""TAL-1-B"", ""price"": ""4200"", ""quantity"": ""3"", ""property_name_1"": ""biały""},
                    {""id"": 122, ""product_id"": 12, ""sku"": ""TAL-1-C"", ""price"": ""4400"", ""quantity"": ""2"", ""property_name_1"": ""czarny""}]}]");
            // Tests reach the host only through host.Url, never through a fixed address.
            host = new StubHost(0, data);
            settings = new SettingsFile();
        }

        /// <summary>
        /// The settings are written before BrokerProxyFactory is called, so the proxy is built from
        /// this test's host URL and credentials. Every call rewrites the file. tokenSecret lets a
        /// test change the token secret and nothing else.
        /// </summary>
        BrokerProxy Connector(string tokenSecret = "TS")
        {
            File.WriteAllText(SOLVONIX_Broker.Settings.FilePath, new JObject { ["ShoploApiUrl"] = host.Url("shoplo"), ["ShoploConsumerKey"] = "CK", ["ShoploConsumerSecret"] = "CS", ["ShoploOauthToken"] = "TK", ["ShoploOauthTokenSecret"] = tokenSecret }.ToString());
            return BrokerProxy.BrokerProxyFactory(StorePlatform.Shoplo);
        }

        // The variant as the shop now has it, read by the client itself (the connector does not read the stock back).
        ShoploClient.ShoploRESTClient.Types.GetVariantByIdResult.Variant Variant(long product_id, long variant_id)
        {
            // Single throws if the product has no variant with that id, so a missing variant fails
            // the test at once.
            return new ShoploClient.ShoploRESTClient.ShoploRESTClient(new ShoploClient.Context(StorePlatform.Shoplo, true)).GetProductById(product_id).variants.Single(v => v.id == variant_id);
        }

        public void Dispose()
        {
            // The host is stopped before the directory it was given is deleted.
            settings.Dispose();
            host.Dispose();
            Directory.Delete(data, true);
        }

        [Fact]
        public void OrderListFiltersByStatusUpToTheLimit()
        {
            var shoplo = Connector();

            // Only status "1" is asked for, so 502 (status 3) drops out, and Single proves that
            // exactly 501 remains.
            var listed = shoplo.GetOrderListCommand(new List<int>(), new List<string> { "1" }, 10).Orders.Single();

            Assert.Equal(501, listed.id);
            Assert.Equal("Jan Nowak", listed.customer_name);
            // 130 is price_after_discount 13000 read as hundredths, not the 13500 before the
            // discount.
            Assert.Equal(130m, listed.total);
            Assert.Equal("Nowe", listed.Status.name);
            // Both orders match statuses 1 and 3, so a single result shows that the limit of 1
            // caps the list.
            Assert.Single(shoplo.GetOrderListCommand(new List<int>(), new List<string> { "1", "3" }, 1).Orders);
        }

        [Fact]
        public void OrdersComeWithTheirLinesAndAnErrorForAnUnknownId()
        {
            // 999 is not in orders.json. It is reported in Errors while 501 is still returned, so
            // one bad id does not fail the batch.
            var result = Connector().GetOrdersCommand(new List<long> { 501, 999 }, null);

            var order = result.Orders.Single();
            Assert.Equal(130m, order.total);
            // 13500 minus 13000 is 500 hundredths, which gives 5.
            Assert.Equal(5m, order.total_discount);
            Assert.Equal("5250001009", order.CustomerPayment.vat_id);
            Assert.Equal("Warszawa", order.CustomerShipping.city);
            // The order line gives 2 × 60 = 120 and delivery_price 1500 becomes a second position
            // worth 15. The discount is kept in total_discount and is not a position.
            Assert.Equal(new[] { 120m, 15m }, order.Positions.Select(p => p.quantity * p.Price.price_gross));
            // The net is the gross 60 divided by 1.23, which is 48.78.
            Assert.Equal(48.78m, order.Positions[0].Price.price_net);
            Assert.Equal(999, result.Errors.Single().id);
        }

        [Fact]
        public void StatusesPaymentAndShippingMethodsComeFromTheShop()
        {
            var shoplo = Connector();

            // Statuses and payments come back in file order with their numeric ids.
            Assert.Equal(new[] { "1:Nowe", "2:W realizacji", "3:Wysłane" }, shoplo.GetOrderStatusesCommand().Statuses.Select(s => s.id + ":" + s.name));
            Assert.Equal(new[] { "1:Przelew", "2:Pobranie" }, shoplo.GetPaymentMethodsCommand().Payments.Select(p => p.id + ":" + p.name));
            // No shipping file is written. The expected ids are the delivery_name values of orders
            // 501 and 502, in that order.
            Assert.Equal(new[] { "Kurier", "Paczkomat" }, shoplo.GetShippingMethodsCommand().ShippingMethods.Select(m => m.id));
        }

        [Fact]
        public void SetOrderStatusShowsOnTheNextListAndRefusesAnUnknownStatus()
        {
            var shoplo = Connector();

            // 502 moves to a status that exists. 501 asks for 9, which order_statuses.json lacks.
            var results = shoplo.SetOrderStatusCommand(new List<OrderStatusFlag> { new OrderStatusFlag { order_id = 502, status = "2" }, new OrderStatusFlag { order_id = 501, status = "9" } }).Results;

            Assert.Equal(new[] { true, false }, results.Select(r => r.success));
            // The success message carries the new status name, not its id.
            Assert.Equal("W realizacji", results[0].message);
            // 502 now appears under status 2, which shows the change was stored by the shop.
            Assert.Equal(502, shoplo.GetOrderListCommand(new List<int>(), new List<string> { "2" }, 10).Orders.Single().id);
        }

        [Fact]
        public void OrderMarkedImportedKeepsItsNoteAndCarriesTheDocument()
        {
            var shoplo = Connector();

            // notes1 holds non-ASCII letters to check that they survive the round trip. Order 999
            // does not exist, so its flag fails.
            var marked = shoplo.SetOrdersAsImportedCommand(new List<OrderImportFlag> { new OrderImportFlag { order_id = 501, notes1 = "ZK 1/2026 żółć" }, new OrderImportFlag { order_id = 999, notes1 = "ZK 2" } }).Results;

            Assert.Equal(new[] { true, false }, marked.Select(r => r.success));
            var listed = shoplo.GetOrderListCommand(new List<int>(), new List<string> { "1" }, 10).Orders.Single();
            // The order read back is flagged imported and carries notes1 as its document, while
            // the original note is kept in notes rather than overwritten.
            Assert.True(listed.imported);
            Assert.Equal("ZK 1/2026 żółć", listed.document);
            Assert.Equal("Proszę o fakturę", listed.notes);
        }

        [Fact]
        public void ProductListHasTheVariantsWithTheirProductAsModel()
        {
            var items = Connector().GetProductsListCommand(0, false).ProductListItem;

            // The items are variants, not products: 111 for product 11, and 121 and 122 for
            // product 12.
            Assert.Equal(new long[] { 111, 121, 122 }, items.Select(i => i.id));
            // The variant of a single-variant product is listed as a plain item. Only the variants
            // of the two-variant product are flagged.
            Assert.Equal(new[] { false, true, true }, items.Select(i => i.is_variant));
            // A variant item's model holds its product id in brackets.
            Assert.Equal("[12]", items[2].model);
        }

        [Fact]
        public void ProductsAreReadWithTheAskedVariantsAndTheirProperties()
        {
            // Products 11 and 12 with variants 111 and 122 give exactly those two variants, so 121
            // is left out. Product 99 does not exist and lands in Errors.
            var result = Connector().GetProductsCommand(new List<long> { 11, 12, 99 }, new List<long> { 111, 122 }, true, true, 0);

            Assert.Equal(new long?[] { 111, 122 }, result.Products.Select(p => p.id));
            Assert.Equal("Kubek 300 ml", result.Products[0].description);
            // Variant price 3000 is read as 30.
            Assert.Equal(30m, result.Products[0].Price.price_gross);
            Assert.Equal(new List<int> { 5 }, result.Products[0].categories);
            // The attribute id is the variant_properties name at pos 1, and its name is the
            // variant's property_name_1.
            Assert.Equal("Kolor:czarny", result.Products[1].attributes.Select(a => a.id + ":" + a.name).Single());
            Assert.Equal(99, result.Errors.Single().id);
        }

        [Fact]
        public void CreatedProductIsFoundByItsSymbolAndATakenSymbolIsRefused()
        {
            var shoplo = Connector();
            var product = new Product { local_id = 1, symbol = "MIS-1", name = "Miska żółta", quantity = 4, Price = new Price { price_gross = 25.5m, vat_rate = 23 }, attributes = new List<IdNamePair> { new IdNamePair("Kolor", "żółty") } };

            // The second product reuses KUB-1, a sku that variant 111 already has, so it is
            // refused.
            var results = shoplo.CreateProductsCommand(new List<Product> { product, new Product { local_id = 2, symbol = "KUB-1", Price = new Price() } }, null, null, null).Results;

            // The message names the new product and, in brackets, its variant. These are the ids
            // 13 and 123 read back below.
            Assert.Equal("13 [123]", results[0].message);
            Assert.False(results[1].success);
            var created = shoplo.GetProductsCommand(new List<long> { 13 }, new List<long> { 123 }, false, false, 0).Products.Single();
            Assert.Equal("MIS-1", created.symbol);
            Assert.Equal("Miska żółta", created.name);
            Assert.Equal(25.5m, created.Price.price_gross);
            Assert.Equal("Kolor:żółty", created.attributes.Select(a => a.id + ":" + a.name).Single());
        }

        [Fact]
        public void UpdateProductsSetsNamePriceAndQuantityBySymbol()
        {
            var shoplo = Connector();
            var update = new Product { local_id = 5, symbol = "TAL-1-C", name = "Talerz głęboki", quantity = 7, Price = new Price { price_gross = 45.99m, vat_rate = 23 } };

            // The fourth, sixth and seventh flags are on. NOPE matches no sku, so only the second
            // product fails.
            var results = shoplo.UpdateProductsCommand(new List<Product> { update, new Product { local_id = 6, symbol = "NOPE", Price = new Price() } }, null, null, true, false, true, true, false, false, false, false, false, false, false, false, false, null).Results;

            Assert.Equal(new[] { true, false }, results.Select(r => r.success));
            var product = shoplo.GetProductsCommand(new List<long> { 12 }, new List<long> { 122 }, false, false, 0).Products.Single();
            Assert.Equal("Talerz głęboki", product.name);
            Assert.Equal(45.99m, product.Price.price_gross);
            Assert.Equal(7m, Variant(12, 122).quantity);
        }

        [Fact]
        public void CategoriesComeInTheShopsOrder()
        {
            var categories = Connector().GetCategoriesCommand(0).Categories;

            // The file lists Kuchnia first, yet Dom (pos 1) comes before Kuchnia (pos 2), so the
            // result follows pos and not file order.
            Assert.Equal(new[] { "Dom", "Kuchnia" }, categories.Select(c => c.name));
            Assert.Equal(4, categories[1].parent_id);
        }

        [Fact]
        public void WrongTokenSecretFailsWith401()
        {
            // Assert.Throws needs exactly Exception, not a subclass. Only the token secret differs
            // from credentials.json, and the test expects the HTTP 401 to appear in the message.
            var ex = Assert.Throws<Exception>(() => Connector("ZLY").GetOrderStatusesCommand());
            Assert.Contains("401", ex.Message);
        }
    }
}
