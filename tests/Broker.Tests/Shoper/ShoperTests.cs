/*
 * Exercises the Shoper connector end to end against a StubHost that serves JSON resource files
 * from a temporary folder. Each test writes a settings file through Connector, gets a BrokerProxy
 * for the Shoper platform, and checks what its commands return or what the host keeps afterwards,
 * read back through Stored. The Settings collection stops xUnit from running these tests in
 * parallel with other classes in that collection that write the same settings file path. Dispose
 * then releases the settings, the host and the folder, in that order.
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

namespace Broker.Tests.Shoper
{
    [Collection("Settings")]
    public class ShoperTests : IDisposable
    {
        /// <summary>
        /// A new folder per test, because xUnit builds a new class instance for each test; the
        /// shoper subfolder under it holds the resource files.
        /// </summary>
        readonly string data = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        readonly StubHost host;
        readonly SettingsFile settings = new SettingsFile();

        // Starts the shop stand-in with two orders (one paid), two products, one of them with two variants at their own
        // price and one with a difference to the main price, and the attribute Termin.
        public ShoperTests()
        {
            Write("clients", @"[{""client_id"": ""api"", ""client_secret"": ""tajne""}]");
            // Order 1 is unpaid, with shipping cost 15 and sum 138. Order 2 is paid, has no
            // shipping cost and uses shipping 2, which shippings.json does not define.
            Write("orders", @"[
                {""order_id"": 1, ""status_id"": 1, ""is_paid"": false, ""currency_id"": 1, ""currency_rate"": 1, ""date"": ""2026-12-01 10:00:00"", ""email"": ""jan@example.com"",
                 ""sum"": 138, ""payment_id"": 1, ""shipping_id"": 1, ""shipping_cost"": 15, ""shipping_tax_value"": 23,
                 ""billing_address"": {""firstname"": ""Jan"", ""lastname"": ""Nowak"", ""street1"": ""Polna 1"", ""city"": ""Kraków""}, ""delivery_address"": {""firstname"": ""Jan"", ""lastname"": ""Nowak""}},
                {""order_id"": 2, ""status_id"": 2, ""is_paid"": true, ""currency_id"": 1, ""currency_rate"": 1, ""date"": ""2026-12-02 11:00:00"", ""email"": ""anna@example.com"",
                 ""sum"": 50, ""payment_id"": 2, ""shipping_id"": 2, ""billing_address"": {""firstname"": ""Anna"", ""lastname"": ""Kowalska""}, ""delivery_address"": {}}]");
            // One position of 2 mugs at 61.5 gross with 23% tax, which is 50 net each (61.5 /
            // 1.23).
            Write("order-products", @"[{""id"": 1, ""order_id"": 1, ""product_id"": 1, ""code"": ""KUB-1"", ""name"": ""Kubek"", ""quantity"": 2, ""price"": 61.5, ""tax_value"": 23}]");
            // Three statuses, which the connector pairs with negative ids for their paid variants,
            // as the tests below expect.
            Write("statuses", @"[{""status_id"": 1, ""translations"": {""pl_PL"": {""name"": ""Nowe""}}}, {""status_id"": 2, ""translations"": {""pl_PL"": {""name"": ""W realizacji""}}},
                {""status_id"": 3, ""translations"": {""pl_PL"": {""name"": ""Wysłane""}}}]");
            Write("currencies", @"[{""currency_id"": 1, ""name"": ""PLN""}]");
            Write("payments", @"[{""payment_id"": 1, ""name"": ""Przelew"", ""translations"": {""pl_PL"": {""title"": ""Przelew bankowy""}}}, {""payment_id"": 2, ""name"": ""Pobranie"", ""translations"": {}}]");
            // shipping_id is a string here while orders use numbers, yet shipping 1 still matches
            // order 1 in the order test.
            Write("shippings", @"[{""shipping_id"": ""1"", ""translations"": {""pl_PL"": {""name"": ""Kurier""}}}]");
            Write("taxes", @"[{""tax_id"": 1, ""value"": 23, ""name"": ""23%""}, {""tax_id"": 2, ""value"": 8, ""name"": ""8%""}]");
            Write("products", @"[{""product_id"": 1, ""tax_id"": 1, ""categories"": [2], ""translations"": {""pl_PL"": {""name"": ""Kubek"", ""description"": ""Kubek 300 ml""}}},
                {""product_id"": 2, ""tax_id"": 1, ""categories"": [1], ""translations"": {""pl_PL"": {""name"": ""Koszulka""}}}]");
            // The connector lists and reads stock ids, not product ids: 11 is the mug, 21 the main
            // shirt stock, and 22 to 24 its variants, marked by extended 1 and their option
            // values.
            Write("product-stocks", @"[{""stock_id"": 11, ""product_id"": 1, ""code"": ""KUB-1"", ""ean"": ""5901234123457"", ""active"": 1, ""stock"": 10, ""price"": 61.5, ""options"": []},
                {""stock_id"": 21, ""product_id"": 2, ""code"": ""KOS"", ""active"": 1, ""stock"": 0, ""price"": 100, ""options"": []},
                {""stock_id"": 22, ""product_id"": 2, ""code"": ""KOS-S"", ""active"": 1, ""stock"": 2, ""price"": 80, ""price_type"": 1, ""extended"": 1, ""options"": {""1"": 1}},
                {""stock_id"": 23, ""product_id"": 2, ""code"": ""KOS-M"", ""active"": 1, ""stock"": 3, ""price"": 90, ""price_type"": 1, ""extended"": 1, ""options"": {""1"": 2}},
                {""stock_id"": 24, ""product_id"": 2, ""code"": ""KOS-L"", ""active"": 1, ""stock"": 1, ""price"": 5, ""price_type"": 2, ""extended"": 1, ""options"": {""1"": 3}}]");
            // Field 4, named Faktura, is the one the ShoperWantInvoiceField setting selects in the
            // order test.
            Write("additional-fields", @"[{""field_id"": 4, ""locate"": 112, ""type"": 5, ""translations"": {""pl_PL"": {""name"": ""Faktura""}}}]");
            // One special offer per product; the update test expects the offer of product 1 to be
            // gone afterwards.
            Write("specialoffers", @"[{""promo_id"": 1, ""product_id"": 1}, {""promo_id"": 2, ""product_id"": 2}]");
            Write("languages", @"[{""lang_id"": 1, ""locale"": ""pl_PL""}]");
            Write("attribute-groups", @"[{""attribute_group_id"": 1, ""name"": ""Atrybuty"", ""lang_id"": 1}]");
            // Attribute 1, Termin, is the one the ShoperExpiryDateAttribute setting points at.
            Write("attributes", @"[{""attribute_id"": 1, ""attribute_group_id"": 1, ""name"": ""Termin"", ""type"": 0}]");
            // The image content is base64, and the read test compares it with
            // Convert.FromBase64String of the same text.
            Write("product-images", @"[{""gfx_id"": 1, ""product_id"": 1, ""unic_name"": ""abc"", ""extension"": ""png"", ""content"": ""iVBORw0KGgo=""}]");
            // Category 2 sits under category 1; category 1 has no parent_id and is read back with
            // parent 0.
            Write("categories", @"[{""category_id"": 1, ""translations"": {""pl_PL"": {""name"": ""Kuchnia""}}}, {""category_id"": 2, ""parent_id"": 1, ""translations"": {""pl_PL"": {""name"": ""Kubki""}}}]");
            host = new StubHost(0, data);
        }

        /// <summary>
        /// Writes data/shoper/&lt;name&gt;.json. CreateDirectory does nothing when the folder
        /// exists, so tests can call this again later to replace a resource.
        /// </summary>
        void Write(string name, string json)
        {
            Directory.CreateDirectory(Path.Combine(data, "shoper"));
            File.WriteAllText(Path.Combine(data, "shoper", name + ".json"), json);
        }

        /// <summary>
        /// Writes the settings file at Settings.FilePath and then asks the factory for the Shoper
        /// proxy. password defaults to the secret in clients.json, shop lets a test aim at a second
        /// host, and more adds settings through JObject.Merge, which replaces any default stored
        /// under the same key.
        /// </summary>
        BrokerProxy Connector(string password = "tajne", bool recalculate = false, StubHost shop = null, JObject more = null)
        {
            var values = new JObject
            {
                ["ShoperUrl"] = (shop ?? host).Url("shoper"), ["ShoperUser"] = "api", ["ShoperPassword"] = password,
                ["ShoperRequestRate"] = "60000", ["ShoperRecalculateVariantPrices"] = recalculate ? "true" : "false",
            };
            values.Merge(more ?? new JObject());
            File.WriteAllText(SOLVONIX_Broker.Settings.FilePath, values.ToString());
            return BrokerProxy.BrokerProxyFactory(StorePlatform.Shoper);
        }

        // Reads a resource from the shop stand-in as the shop keeps it.
        static JToken Stored(StubHost shop, string resource)
        {
            using (var web = new System.Net.WebClient())
            {
                // Logs in with the client pair from clients.json and takes access_token from the
                // JSON answer; the following GET sends it as a Bearer header, so the result is the
                // resource exactly as the host stores it.
                var login = JObject.Parse(web.UploadString(shop.Url("shoper") + "webapi/rest/auth", "client_id=api&client_secret=tajne"));
                web.Headers["Authorization"] = "Bearer " + login["access_token"];
                return JToken.Parse(web.DownloadString(shop.Url("shoper") + "webapi/rest/" + resource));
            }
        }

        /// <summary>
        /// The data folder is deleted last, after the host that serves it has been disposed.
        /// </summary>
        public void Dispose()
        {
            settings.Dispose();
            host.Dispose();
            Directory.Delete(data, true);
        }

        /// <summary>
        /// Negative ids ask for the paid variant of a status, so -2 finds paid order 2 and -1 finds
        /// nothing because order 1 is unpaid. Positive ids match both orders, with order 2 first.
        /// The limit keeps the front of the list, and a limit of 0 returns every order.
        /// </summary>
        [Fact]
        public void OrderListFiltersByStatusAndPaidVariantWithinTheLimit()
        {
            var shop = Connector();

            var paid = shop.GetOrderListCommand(null, new List<string> { "-2", "-1" }, 10).Orders;
            var all = shop.GetOrderListCommand(null, new List<string> { "1", "2" }, 10).Orders;
            var limited = shop.GetOrderListCommand(null, new List<string> { "1", "2" }, 1).Orders;

            Assert.Equal(new[] { "-2" }, paid.Select(o => o.Status.id));
            Assert.Equal("W realizacji (opłacone)", paid[0].Status.name);
            Assert.Equal(new[] { 2L, 1L }, all.Select(o => o.id));
            // customer_name is the billing first and last name followed by the order email in
            // parentheses, and total is the order's sum.
            Assert.Equal("Jan Nowak (jan@example.com)", all[1].customer_name);
            Assert.Equal(138m, all[1].total);
            Assert.Equal(new[] { 2L }, limited.Select(o => o.id));
            Assert.Equal(2, shop.GetOrderListCommand(null, new List<string> { "1", "2" }, 0).Orders.Count);
        }

        /// <summary>
        /// Order 1 has no value for the Faktura field, so want_invoice is false. The payment method
        /// is the payment name followed by '#' and its id.
        /// </summary>
        [Fact]
        public void OrdersCarryPositionsCustomerPaymentAndShipping()
        {
            var order = Connector(more: new JObject { ["ShoperWantInvoiceField"] = "Faktura" }).GetOrdersCommand(new List<long> { 1 }, null).Orders.Single();

            Assert.Equal("Polna 1", order.CustomerPayment.address);
            Assert.False(order.want_invoice);
            Assert.Equal("Przelew (#1)", order.payment_method);
            var product = order.Positions[0];
            Assert.Equal(new object[] { "KUB-1", 2m, 61.5m, 50m }, new object[] { product.symbol, product.quantity, product.Price.price_gross, product.Price.price_net });
            // The shipping line follows the products; it is named from shippings.json and priced
            // at the order's shipping_cost.
            Assert.Equal("Kurier", order.Positions[1].name);
            Assert.Equal(15m, order.Positions[1].Price.price_gross);
            // 138 - 2 x 61.50 - 15 leaves nothing for an extra cost line
            Assert.Equal(2, order.Positions.Count);
        }

        /// <summary>
        /// Unlike the Shopify connector, which returns unknown ids as errors, one missing id here
        /// fails the whole call, and the message names that id.
        /// </summary>
        [Fact]
        public void UnknownOrderIdFailsTheRead()
        {
            var ex = Assert.ThrowsAny<Exception>(() => Connector().GetOrdersCommand(new List<long> { 1, 77 }, null));
            Assert.Contains("77", ex.Message);
        }

        [Fact]
        public void OrderInACurrencyTheShopDoesNotListNamesTheCurrency()
        {
            // Replaces the order list with a single order in currency 9, which currencies.json
            // lacks; the error quotes that id in the connector's Polish wording.
            Write("orders", @"[{""order_id"": 3, ""status_id"": 1, ""currency_id"": 9, ""billing_address"": {}, ""delivery_address"": {}}]");

            var ex = Assert.ThrowsAny<Exception>(() => Connector().GetOrderListCommand(null, new List<string> { "1" }, 10));
            Assert.Contains("waluta zamówienia '9'", ex.Message);
        }

        /// <summary>
        /// Each shop status is followed by its paid variant, which has the negated id and '
        /// (opłacone)' appended. Payment ids read 'name (#id)', and the name is the localized
        /// title.
        /// </summary>
        [Fact]
        public void StatusesPaymentsAndShippingsComeFromTheShop()
        {
            var shop = Connector();

            var statuses = shop.GetOrderStatusesCommand().Statuses;
            var payments = shop.GetPaymentMethodsCommand().Payments;
            var shippings = shop.GetShippingMethodsCommand().ShippingMethods;

            Assert.Equal(new[] { "1", "-1", "2", "-2", "3", "-3" }, statuses.Select(s => s.id));
            Assert.Equal("Nowe (opłacone)", statuses[1].name);
            // a method without a title in the shop's language is left out
            Assert.Equal(new[] { "Przelew (#1)|Przelew bankowy" }, payments.Select(p => p.id + "|" + p.name));
            // shipping 2 is unknown to the shop: its orders count as "Transport"
            Assert.Equal(new[] { "Transport", "Kurier" }, shippings.Select(s => s.name));
        }

        /// <summary>
        /// Order 9 does not exist, so its status change reports the host's 404 in its result
        /// instead of throwing, while order 1 succeeds. Setting -3 stores status 3, and the next
        /// list under 3 shows order 1 as imported, with notes1 as its document.
        /// </summary>
        [Fact]
        public void StatusAndImportedMarkerAreKeptAndShownOnTheNextList()
        {
            var shop = Connector();

            var status = shop.SetOrderStatusCommand(new List<OrderStatusFlag> { new OrderStatusFlag { order_id = 1, status = "-3" }, new OrderStatusFlag { order_id = 9, status = "3" } });
            var marked = shop.SetOrdersAsImportedCommand(new List<OrderImportFlag> { new OrderImportFlag { order_id = 1, notes1 = "FV 1/2026" } });

            Assert.Equal(new[] { true, false }, status.Results.Select(r => r.success));
            Assert.Contains("404", status.Results[1].message);
            Assert.True(marked.Results.Single().success);
            var listed = shop.GetOrderListCommand(null, new List<string> { "3" }, 10).Orders.Single();
            Assert.Equal(new object[] { 1L, "3", true, "FV 1/2026" }, new object[] { listed.id, listed.Status.id, listed.imported, listed.document });
        }

        /// <summary>
        /// The order URL uses the order id directly. The product URL takes a stock id, and stock 22
        /// belongs to product 2, so it leads to the edit page of product 2.
        /// </summary>
        [Fact]
        public void UrlsPointAtTheShopsAdminPages()
        {
            var shop = Connector();

            Assert.Equal(host.Url("shoper") + "admin/orders/view/id/5", shop.GetOrderUrl(5, null));
            Assert.Equal(host.Url("shoper") + "admin/products/edit/id/2", shop.GetProductUrl(22, true));
        }

        /// <summary>
        /// The list has one row per stock, and the rows of extended stocks are variants. The mug's
        /// net price is 61.5 / 1.23 = 50. Variant 22 has the main stock 21 as its parent and keeps
        /// its own gross price of 80 because its price_type is 1.
        /// </summary>
        [Fact]
        public void ProductsAreListedAndReadWithDescriptionsImagesAndVariants()
        {
            var shop = Connector();

            var list = shop.GetProductsListCommand(0, false).ProductListItem;
            var products = shop.GetProductsCommand(new List<long> { 11 }, new List<long> { 22 }, true, true, 0).Products;

            Assert.Equal(new[] { "KUB-1", "KOS", "KOS-S", "KOS-M", "KOS-L" }, list.Select(p => p.symbol));
            Assert.Equal(new[] { false, false, true, true, true }, list.Select(p => p.is_variant));
            var mug = products.Single(p => p.id == 11);
            Assert.Equal(new object[] { "Kubek", "Kubek 300 ml", "5901234123457", 10m, 50m }, new object[] { mug.name, mug.description, mug.ean, mug.quantity, mug.Price.price_net });
            Assert.Equal(Convert.FromBase64String("iVBORw0KGgo="), mug.images.Single());
            var variant = products.Single(p => p.id == 22);
            Assert.Equal(new object[] { 21L, "KOS-S", 80m }, new object[] { variant.parent_id, variant.symbol, variant.Price.price_gross });
        }

        /// <summary>
        /// A category without a parent_id is read with parent 0.
        /// </summary>
        [Fact]
        public void CategoriesKeepTheirTree()
        {
            var categories = Connector().GetCategoriesCommand(0).Categories;

            Assert.Equal(new[] { "1 Kuchnia 0", "2 Kubki 1" }, categories.Select(c => c.id + " " + c.name + " " + c.parent_id));
        }

        /// <summary>
        /// The second product reuses the taken code KUB-1, so the host refuses it and the message
        /// carries that code. The first product is created, found by its symbol in a new list, and
        /// read back with category 1 and its image bytes unchanged.
        /// </summary>
        [Fact]
        public void CreatedProductIsListedAndATakenCodeGetsTheShopsError()
        {
            var shop = Connector();

            var results = shop.CreateProductsCommand(new List<Product>
            {
                new Product { local_id = 1, symbol = "MIS-1", name = "Miska", quantity = 4, Price = new Price { price_gross = 24.6m, vat_rate = 23 }, images = new List<byte[]> { new byte[] { 1, 2 } } },
                new Product { local_id = 2, symbol = "KUB-1", name = "Kubek", quantity = 1, Price = new Price { price_gross = 10, vat_rate = 23 } },
            }, null, null, null).Results;

            Assert.Equal(new[] { true, false }, results.Select(r => r.success));
            Assert.Contains("KUB-1", results[1].message);
            var created = shop.GetProductsListCommand(0, false).ProductListItem.Single(p => p.symbol == "MIS-1");
            var read = shop.GetProductsCommand(new List<long> { created.id }, new List<long>(), false, true, 0).Products.Single();
            Assert.Equal(new object[] { "Miska", 4m, 24.6m, 1 }, new object[] { read.name, read.quantity, read.Price.price_gross, read.categories.Single() });
            Assert.Equal(new byte[] { 1, 2 }, read.images.Single());
        }

        /// <summary>
        /// Symbols match regardless of case, so kub-1 updates stock 11, while BRAK matches nothing
        /// and fails without stopping the batch. Result ids are the local ids. VAT 8 matches tax 2
        /// and is read back as 8. Afterwards only the special offer of product 2 remains in the
        /// shop.
        /// </summary>
        [Fact]
        public void UpdatedNamePriceQuantityAndEanAreReadBackAndAnUnknownSymbolFails()
        {
            var shop = Connector();

            var results = shop.UpdateProductsCommand(new List<Product>
            {
                new Product { local_id = 1, symbol = "kub-1", name = "Kubek duży", ean = "5900000000028", quantity = 7, Price = new Price { price_gross = 55.5m, vat_rate = 8 } },
                new Product { local_id = 2, symbol = "BRAK", quantity = 1 },
            }, null, null, true, false, true, true, false, false, false, false, false, false, false, true, false, null).Results;

            Assert.Equal(new[] { "1:True", "2:False" }, results.Select(r => r.id + ":" + r.success));
            var read = shop.GetProductsCommand(new List<long> { 11 }, new List<long>(), false, false, 0).Products.Single();
            Assert.Equal(new object[] { "Kubek duży", "5900000000028", 7m, 55.5m, 8m }, new object[] { read.name, read.ean, read.quantity, read.Price.price_gross, read.Price.vat_rate });
            Assert.Equal(new[] { 2 }, Stored(host, "specialoffers")["list"].Select(o => (int)o["promo_id"]));
        }

        /// <summary>
        /// KOS-M drops from 90 to 70 gross, which is below KOS-S at 80. A second host built from
        /// the same files, with a new connector that has made no update, keeps the main price at
        /// 100. The first connector's final step then sets main stock 21 to 70.
        /// </summary>
        [Fact]
        public void MainProductTakesTheLowestVariantPriceAfterAnUpdate()
        {
            var shop = Connector(recalculate: true);

            shop.UpdateProductsCommand(new List<Product> { new Product { local_id = 1, symbol = "KOS-M", Price = new Price { price_gross = 70, vat_rate = 23 } } },
                null, null, false, false, true, false, false, false, false, false, false, false, false, false, false, null);
            using (var other = new StubHost(0, data))
            {
                Connector(recalculate: true, shop: other).UpdateFinalVariantDataCommand();
                Assert.Equal(100m, Connector(shop: other).GetProductsCommand(new List<long> { 21 }, new List<long>(), false, false, 0).Products.Single().Price.price_gross);
            }
            shop.UpdateFinalVariantDataCommand();

            var main = shop.GetProductsCommand(new List<long> { 21 }, new List<long>(), false, false, 0).Products.Single();
            Assert.Equal(70m, main.Price.price_gross);
        }

        /// <summary>
        /// Attribute Termin gets the expiry date of the supply with quantity 1, which is also the
        /// later of the two dates. Kolor is created as attribute 2 holding biały, and KOS-S, sent
        /// without attributes, still succeeds.
        /// </summary>
        [Fact]
        public void AttributesAndExpiryDateGoToTheProductOfTheirOwnShop()
        {
            var supplies = @"{""Supplies"": {""supplies"": [{""quantity"": 1, ""expiration_date"": ""2030-01-31""}, {""quantity"": 0, ""expiration_date"": ""2029-01-31""}]}}";
            var results = Connector(more: new JObject { ["ShoperExpiryDateAttribute"] = "Termin" }).UpdateProductsCommand(new List<Product>
            {
                new Product { local_id = 1, symbol = "KUB-1", quantity = 3, ExtendedProperties_Json = supplies, attributes = new List<IdNamePair> { new IdNamePair("Kolor", "biały") } },
                new Product { local_id = 2, symbol = "KOS-S", quantity = 1 },
            }, null, null, false, false, false, true, false, false, false, false, false, true, false, false, false, null).Results;

            Assert.Equal(new[] { true, true }, results.Select(r => r.success));
            var kub = Stored(host, "products/1")["attributes"];
            Assert.Equal(new[] { "2030-01-31", "biały" }, new[] { (string)kub["1"], (string)kub["2"] });
            // A second host starts from the files, which contain no Kolor, and the update creates
            // Kolor on that host too, so attributes are resolved per shop.
            using (var other = new StubHost(0, data))
            {
                Connector(shop: other).UpdateProductsCommand(new List<Product> { new Product { local_id = 1, symbol = "KUB-1", attributes = new List<IdNamePair> { new IdNamePair("Kolor", "czarny") } } },
                    null, null, false, false, false, false, false, false, false, false, false, true, false, false, false, null);
                Assert.Contains("Kolor", Stored(other, "attributes")["list"].Select(a => (string)a["name"]));
            }
        }

        /// <summary>
        /// The password does not match clients.json, so the login fails and the host's 401 ends up
        /// in the exception message.
        /// </summary>
        [Fact]
        public void WrongPasswordGetsTheShopsRefusal()
        {
            var ex = Assert.ThrowsAny<Exception>(() => Connector("zle").GetOrderStatusesCommand());
            Assert.Contains("401", ex.Message);
        }
    }
}
