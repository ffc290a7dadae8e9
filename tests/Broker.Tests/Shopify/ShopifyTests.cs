/*
 * Exercises the Shopify connector against a StubHost that serves JSON files from a temporary
 * shopify folder. Connector writes the settings file, including the order status range and the
 * note names that carry the VAT id and the company, and then builds the Shopify proxy. Each test
 * checks orders, statuses, payment and shipping methods, product reads and product writes through
 * the proxy's commands. The Settings collection keeps these tests from running in parallel with
 * other classes in that collection, and Dispose releases the settings, the host and the folder.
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

namespace Broker.Tests.Shopify
{
    [Collection("Settings")]
    public class ShopifyTests : IDisposable
    {
        readonly string data = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        readonly StubHost host;
        readonly SettingsFile settings;

        // Starts the Shopify stand-in with three orders (paid and open, pending and closed, voided and cancelled), two
        // products (a mug in two variants, a plate) and one active location.
        public ShopifyTests()
        {
            // The folder is created once here, so Write can put files straight into it.
            Directory.CreateDirectory(Path.Combine(data, "shopify"));
            Write("auth", @"[{""api_key"": ""KEY"", ""password"": ""PASS""}]");
            // Order 1001 is paid and unfulfilled, 1002 is pending and fulfilled with a discounted
            // line, and 1003 is voided and cancelled with no line items. The note attributes feed
            // the VAT id and company settings.
            Write("orders", @"[
                {""id"": 1001, ""name"": ""#1001"", ""email"": ""jan@example.pl"", ""created_at"": ""2026-12-01T10:00:00Z"", ""currency"": ""PLN"", ""total_price"": ""135.00"",
                 ""financial_status"": ""paid"", ""payment_gateway_names"": [""przelewy24""], ""note_attributes"": [{""name"": ""NIP"", ""value"": ""5250001009""}],
                 ""customer"": {""id"": 5, ""first_name"": ""Jan"", ""last_name"": ""Nowak"", ""email"": ""jan@example.pl""},
                 ""billing_address"": {""first_name"": ""Jan"", ""last_name"": ""Nowak"", ""company"": ""Nowak Sp. z o.o."", ""address1"": ""Długa 1"", ""zip"": ""00-001"", ""city"": ""Warszawa""},
                 ""line_items"": [{""id"": 11, ""product_id"": 1, ""title"": ""Kubek"", ""sku"": ""KUB-R"", ""quantity"": 2, ""price"": ""61.50"", ""tax_lines"": [{""rate"": 0.23}]}],
                 ""shipping_lines"": [{""title"": ""Kurier"", ""price"": ""12.30"", ""tax_lines"": [{""rate"": 0.23}]}]},
                {""id"": 1002, ""name"": ""#1002"", ""email"": ""anna@example.pl"", ""created_at"": ""2026-12-02T10:00:00Z"", ""closed_at"": ""2026-12-03T10:00:00Z"", ""total_price"": ""18.00"",
                 ""financial_status"": ""pending"", ""fulfillment_status"": ""fulfilled"", ""payment_gateway_names"": [""manual""], ""note_attributes"": [{""name"": ""Firma"", ""value"": ""Kowalska Design""}],
                 ""customer"": {""id"": 6}, ""billing_address"": {""first_name"": ""Anna"", ""last_name"": ""Kowalska""},
                 ""line_items"": [{""id"": 12, ""product_id"": 2, ""title"": ""Talerz"", ""quantity"": 1, ""price"": ""20.00"", ""total_discount"": ""2.00"", ""tax_lines"": [{""rate"": 0.08}]}],
                 ""shipping_lines"": [{""title"": ""Paczkomat"", ""price"": ""0.00"", ""tax_lines"": []}]},
                {""id"": 1003, ""name"": ""#1003"", ""created_at"": ""2026-12-04T10:00:00Z"", ""cancelled_at"": ""2026-12-04T11:00:00Z"", ""financial_status"": ""voided"",
                 ""payment_gateway_names"": [""przelewy24""], ""line_items"": [], ""shipping_lines"": [{""title"": ""Kurier"", ""price"": ""12.30"", ""tax_lines"": []}]}]");
            // The plate's only variant is Default Title, and variant 102 has no
            // inventory_quantity.
            Write("products", @"[
                {""id"": 1, ""title"": ""Kubek"", ""vendor"": ""Ceramika"", ""images"": [{""src"": ""https://cdn.example/kubek.jpg""}], ""variants"": [
                    {""id"": 101, ""title"": ""Czerwony"", ""option1"": ""Czerwony"", ""sku"": ""KUB-R"", ""price"": ""50.00"", ""taxable"": true, ""inventory_item_id"": 501, ""inventory_quantity"": 4, ""barcode"": ""5900000000011""},
                    {""id"": 102, ""title"": ""Niebieski"", ""option1"": ""Niebieski"", ""sku"": ""KUB-B"", ""price"": ""50.00"", ""taxable"": true, ""inventory_item_id"": 502}]},
                {""id"": 2, ""title"": ""Talerz"", ""variants"": [{""id"": 201, ""title"": ""Default Title"", ""option1"": ""Default Title"", ""sku"": ""TAL"", ""price"": ""16.26"", ""taxable"": true, ""inventory_item_id"": 601, ""inventory_quantity"": 7}]}]");
            Write("locations", @"[{""id"": 71, ""active"": true}, {""id"": 73, ""active"": false}]");
            host = new StubHost(0, data);
            settings = new SettingsFile();
        }

        void Write(string name, string json)
        {
            File.WriteAllText(Path.Combine(data, "shopify", name + ".json"), json);
        }

        /// <summary>
        /// The defaults match auth.json. range chooses the status family: financial_status by
        /// default, or Fulfillment in one test.
        /// </summary>
        BrokerProxy Connector(string password = "PASS", string range = "financial_status")
        {
            File.WriteAllText(SOLVONIX_Broker.Settings.FilePath, new JObject
            {
                ["ShopifyShopUrl"] = host.Url("shopify"), ["ShopifyApiKey"] = "KEY", ["ShopifyPassword"] = password, ["ShopifyRequestRate"] = "100",
                ["ShopifyOrderStatusesRange"] = range, ["ShopifyVatIdNoteFieldName"] = "NIP", ["ShopifyCompanyEntityName"] = "Firma"
            }.ToString());
            return BrokerProxy.BrokerProxyFactory(StorePlatform.Shopify);
        }

        public void Dispose()
        {
            settings.Dispose();
            host.Dispose();
            Directory.Delete(data, true);
        }

        /// <summary>
        /// In the financial range, status ids are financial_status values, so voided order 1003 is
        /// left out and the later order 1002 comes first. The status paid is shown as Zapłacone.
        /// </summary>
        [Fact]
        public void ListsTheOrdersOfTheAskedFinancialStatusesNewestFirst()
        {
            var orders = Connector().GetOrderListCommand(new List<int>(), new List<string> { "paid", "pending" }, 10).Orders;

            Assert.Equal(new[] { 1002L, 1001L }, orders.Select(o => o.id));
            Assert.Equal("Zapłacone", orders[1].Status.name);
            Assert.Equal("Jan Nowak (jan@example.pl)", orders[1].customer_name);
            Assert.Equal(135m, orders[1].total);
        }

        /// <summary>
        /// In the Fulfillment range, orders without a fulfillment_status count as unfulfilled, so
        /// 1003 and 1001 match and 1002 does not. A financial id such as paid is not in this range
        /// and makes the list throw.
        /// </summary>
        [Fact]
        public void TheFulfillmentRangeListsItsStatusesAndCountsNoneAsUnfulfilled()
        {
            var shopify = Connector(range: "Fulfillment");

            var statuses = shopify.GetOrderStatusesCommand().Statuses;
            var orders = shopify.GetOrderListCommand(new List<int>(), new List<string> { "unfulfilled" }, 10).Orders;

            Assert.Contains(statuses, s => s.id == "unfulfilled" && s.name == "Niezrealizowane");
            Assert.Equal(new[] { 1003L, 1001L }, orders.Select(o => o.id));
            Assert.Equal("Niezrealizowane", orders[0].Status.name);
            Assert.Throws<Exception>(() => shopify.GetOrderListCommand(new List<int>(), new List<string> { "paid" }, 10));
        }

        /// <summary>
        /// Each of the 260 orders carries only an id and a financial status. any matches every
        /// status, and a limit of 0 means no limit. The total count and the distinct ids together
        /// show that each order came back once, with none skipped or repeated across pages.
        /// </summary>
        [Fact]
        public void ReadsEveryPageOfOrders()
        {
            Write("orders", new JArray(Enumerable.Range(1, 260).Select(i => new JObject { ["id"] = i, ["financial_status"] = "paid" })).ToString());

            var orders = Connector().GetOrderListCommand(new List<int>(), new List<string> { "any" }, 0).Orders;

            Assert.Equal(260, orders.Count);
            Assert.Equal(260, orders.Select(o => o.id).Distinct().Count());
        }

        /// <summary>
        /// Unknown id 999 lands in Errors while the other orders are still read. The NIP note
        /// becomes the VAT id and sets want_invoice. Line items come before shipping lines; a
        /// shipping line has no symbol and the type delivery. Net prices are gross divided by 1
        /// plus the rate: 61.50 / 1.23 = 50 and 12.30 / 1.23 = 10. For 1002 the company note gives
        /// the customer name, and the 2.00 discount lowers the gross from an original 20 to 18.
        /// </summary>
        [Fact]
        public void ReadsOrdersWithPositionsVatIdAndCompanyFromTheNotes()
        {
            var result = Connector().GetOrdersCommand(new List<long> { 1001, 1002, 999 }, null);

            var first = result.Orders.Single(o => o.id == 1001);
            Assert.Equal("5250001009", first.CustomerPayment.vat_id);
            Assert.True(first.want_invoice);
            Assert.Equal(new[] { "KUB-R", null }, first.Positions.Select(p => p.symbol));
            Assert.Equal(50m, first.Positions[0].Price.price_net);
            Assert.Equal(23m, first.Positions[0].Price.vat_rate);
            Assert.Equal(OrderPosition.PositionType.delivery, first.Positions[1].type);
            Assert.Equal(10m, first.Positions[1].Price.price_net);
            var second = result.Orders.Single(o => o.id == 1002);
            Assert.Equal("Kowalska Design", second.CustomerPayment.name);
            Assert.Equal(18m, second.Positions[0].Price.price_gross);
            Assert.Equal(20m, second.Positions[0].OriginalPrice.price_gross);
            Assert.Equal(999, result.Errors.Single().id);
        }

        /// <summary>
        /// Both lists are gathered from the orders without repeats, in order of first appearance;
        /// order 1003 only repeats a gateway and the Kurier shipping already seen in 1001.
        /// </summary>
        [Fact]
        public void PaymentAndShippingMethodsComeFromTheOrders()
        {
            var shopify = Connector();

            Assert.Equal(new[] { "przelewy24", "manual" }, shopify.GetPaymentMethodsCommand().Payments.Select(p => p.id));
            Assert.Equal(new[] { "Kurier", "Paczkomat" }, shopify.GetShippingMethodsCommand().ShippingMethods.Select(p => p.name));
        }

        /// <summary>
        /// Each result carries the order id and echoes notes1 as its message.
        /// </summary>
        [Fact]
        public void MarkingOrdersImportedAnswersEachFlag()
        {
            var results = Connector().SetOrdersAsImportedCommand(new List<OrderImportFlag> { new OrderImportFlag { order_id = 1001, notes1 = "ZK 1/2026" } }).Results;

            Assert.Equal(1001, results.Single().id);
            Assert.True(results.Single().success);
            Assert.Equal("ZK 1/2026", results.Single().message);
        }

        /// <summary>
        /// The list has one row per variant, named product title - variant title. The Default Title
        /// variant keeps only the product title and has no parent. Reads take variant ids: 201 and
        /// 101 are found, while 5 matches no variant and becomes the only error. The plate's gross
        /// of 20 is derived from its stored 16.26, and its quantity comes from inventory_quantity.
        /// </summary>
        [Fact]
        public void ListsAndReadsProductsByVariant()
        {
            var shopify = Connector();

            var list = shopify.GetProductsListCommand(0, false).ProductListItem;
            var products = shopify.GetProductsCommand(new List<long> { 201 }, new List<long> { 101, 5 }, true, true, 0);

            Assert.Equal(new[] { "Kubek - Czerwony", "Kubek - Niebieski", "Talerz" }, list.Select(p => p.name));
            Assert.Equal(new[] { "KUB-R", "KUB-B", "TAL" }, list.Select(p => p.symbol));
            Assert.Equal(new long?[] { 1, 1, null }, list.Select(p => p.parent_id));
            var plate = products.Products.Single(p => p.id == 201);
            Assert.Equal(20m, plate.Price.price_gross);
            Assert.Equal(7m, plate.quantity);
            var mug = products.Products.Single(p => p.id == 101);
            Assert.Equal("Kubek - Czerwony", mug.name);
            Assert.Equal("https://cdn.example/kubek.jpg", mug.image_urls.Single());
            Assert.Equal(5, products.Errors.Single().id);
        }

        /// <summary>
        /// A successful create answers with the new product's id as its message, which equals the
        /// parent_id of the created variant when read back. Creating the same symbol again fails
        /// with the connector's Polish message instead of adding a duplicate.
        /// </summary>
        [Fact]
        public void CreatesAProductOnceBySymbol()
        {
            var shopify = Connector();
            var product = new Product { local_id = 1, symbol = "NEW-1", name = "Miska", quantity = 3, Price = new Price { price_net = 12.5m } };

            var created = shopify.CreateProductsCommand(new List<Product> { product }, null, null, null).Results.Single();
            var again = shopify.CreateProductsCommand(new List<Product> { product }, null, null, null).Results.Single();

            Assert.True(created.success, created.message);
            var listed = shopify.GetProductsListCommand(0, false).ProductListItem.Single(p => p.symbol == "NEW-1");
            var read = shopify.GetProductsCommand(new List<long>(), new List<long> { listed.id }, false, false, 0).Products.Single();
            Assert.Equal(created.message, read.parent_id.ToString());
            Assert.Equal(12.5m, read.Price.price_net);
            Assert.Equal(3m, read.quantity);
            Assert.False(again.success);
            Assert.Contains("Istnieje już produkt o symbolu 'NEW-1'", again.message);
        }

        /// <summary>
        /// Symbol lookup ignores case, so tal updates the plate, and the success message is product
        /// id / variant id, here 2 / 201. NONE matches nothing and fails with its own message,
        /// while the plate's new net price and stock still apply.
        /// </summary>
        [Fact]
        public void UpdatesPriceAndStockBySymbol()
        {
            var shopify = Connector();
            var products = new List<Product>
            {
                new Product { local_id = 1, symbol = "tal", quantity = 5, Price = new Price { price_net = 30m } },
                new Product { local_id = 2, symbol = "NONE", quantity = 1, Price = new Price { price_net = 1m } }
            };

            var results = shopify.UpdateProductsCommand(products, null, null, false, false, true, true, false, false, false, false, false, false, false, false, false, null).Results;

            Assert.True(results[0].success, results[0].message);
            Assert.Equal("2 / 201", results[0].message);
            var plate = shopify.GetProductsCommand(new List<long> { 201 }, new List<long>(), false, false, 0).Products.Single();
            Assert.Equal(30m, plate.Price.price_net);
            Assert.Equal(5m, plate.quantity);
            Assert.False(results[1].success);
            Assert.Contains("nie istnieje produkt o symbolu 'NONE'", results[1].message);
        }

        /// <summary>
        /// PASS is the only password in auth.json, so any other password is refused and the API's
        /// 401 ends up in the exception message.
        /// </summary>
        [Fact]
        public void AWrongPasswordGetsTheApisAnswer()
        {
            var ex = Assert.Throws<Exception>(() => Connector("wrong").GetProductsListCommand(0, false));
            Assert.Contains("401", ex.Message);
        }
    }
}
