using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Broker.BrokerTypes;
using Broker.Tests.BrokerTypes;
using Newtonsoft.Json.Linq;
using Stubs;
using Xunit;

namespace Broker.Tests.Baselinker
{
    [Collection("Settings")]
    public class BaselinkerTests : IDisposable
    {
        /// <summary>
        /// A new folder for each test instance, so writes made by one test never reach another.
        /// </summary>
        readonly string data = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        readonly StubHost host;
        readonly SettingsFile settings;

        // Starts the connector.php stand-in with two confirmed orders and one unconfirmed, their payment, invoice, three
        // statuses, two inventories, two warehouses, two price groups and two products of inventory 11.
        public BaselinkerTests()
        {
            var dir = Path.Combine(data, "baselinker");
            Directory.CreateDirectory(dir);
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            File.WriteAllText(Path.Combine(dir, "token.txt"), "T0KEN");
            File.WriteAllText(Path.Combine(dir, "orders.json"), @"[
                {""order_id"": 101, ""external_order_id"": ""A-1"", ""order_status_id"": 1, ""date_add"": " + (now - 7200) + @", ""date_confirmed"": " + (now - 3600) + @", ""currency"": ""PLN"",
                 ""payment_method"": ""PayU"", ""delivery_method"": ""InPost"", ""delivery_price"": 12.3, ""admin_comments"": ""VIP"", ""email"": ""jan@example.pl"",
                 ""delivery_fullname"": ""Jan Nowak"", ""delivery_city"": ""Warszawa"", ""invoice_company"": ""Firma"", ""invoice_nip"": ""5250000000"", ""want_invoice"": ""1"",
                 ""products"": [{""order_product_id"": 9001, ""product_id"": ""501"", ""name"": ""Kubek"", ""sku"": ""KUB-1"", ""attributes"": ""czerwony"", ""price_brutto"": 24.6, ""tax_rate"": 23, ""quantity"": 2}]},
                {""order_id"": 102, ""order_status_id"": 2, ""date_add"": " + (now - 1800) + @", ""date_confirmed"": " + (now - 900) + @", ""currency"": ""EUR"", ""payment_method"": ""Przelew"",
                 ""delivery_method"": ""DPD"", ""delivery_price"": 0, ""delivery_fullname"": ""Ola Lis"", ""products"": [{""product_id"": ""502"", ""name"": ""Talerz"", ""price_brutto"": 10, ""tax_rate"": 8, ""quantity"": 3}]},
                {""order_id"": 103, ""order_status_id"": 1, ""date_add"": " + (now - 600) + @", ""date_confirmed"": 0, ""delivery_price"": 0, ""products"": []}]");
            File.WriteAllText(Path.Combine(dir, "statuses.json"), @"[{""id"": 1, ""name"": ""Nowe""}, {""id"": 2, ""name"": ""Wysłane""}, {""id"": 3, ""name"": ""Anulowane""}]");
            File.WriteAllText(Path.Combine(dir, "payments.json"), @"[{""order_id"": 101, ""paid"": 49.2, ""external_payment_id"": ""PAYU-77""}]");
            File.WriteAllText(Path.Combine(dir, "invoices.json"), @"[{""order_id"": 101, ""invoice_id"": 3001, ""series_id"": 5}]");
            File.WriteAllText(Path.Combine(dir, "inventories.json"), @"[{""inventory_id"": 11, ""name"": ""Główny""}, {""inventory_id"": 12, ""name"": ""Hurt""}]");
            File.WriteAllText(Path.Combine(dir, "warehouses.json"), @"[{""warehouse_type"": ""bl"", ""warehouse_id"": 1, ""name"": ""A""}, {""warehouse_type"": ""bl"", ""warehouse_id"": 2, ""name"": ""B""}]");
            File.WriteAllText(Path.Combine(dir, "price_groups.json"), @"[{""price_group_id"": 21, ""name"": ""Detal""}, {""price_group_id"": 22, ""name"": ""Allegro""}]");
            File.WriteAllText(Path.Combine(dir, "products.json"), @"[
                {""id"": 501, ""inventory_id"": 11, ""sku"": ""KUB-1"", ""ean"": ""5901234123457"", ""tax_rate"": 23, ""text_fields"": {""name"": ""Kubek""}, ""prices"": {""21"": 24.6, ""22"": 26}, ""stock"": {""bl_1"": 5, ""bl_2"": 3}},
                {""id"": 502, ""inventory_id"": 11, ""sku"": ""TAL-2"", ""tax_rate"": 8, ""text_fields"": {""name"": ""Talerz""}, ""prices"": {""21"": 10}, ""stock"": {""bl_1"": 0}}]");
            host = new StubHost(0, data);
            settings = new SettingsFile();
        }

        BrokerProxy Connector(string token = "T0KEN", object more = null)
        {
            // Inventory, warehouses and price groups are stored as JSON strings of id and name. A
            // warehouse id joins type and number, so bl_1 is warehouse 1 of type bl.
            var stored = new JObject
            {
                ["BaselinkerToken"] = token,
                ["Baselinker_Endpoint"] = host.Url("baselinker") + "connector.php",
                ["BaselinkerMaxRequestRate"] = "0",
                ["Baselinker_Inventory"] = "{\"id\": \"11\", \"name\": \"Główny\"}",
                ["Baselinker_Warehouses"] = "[{\"id\": \"bl_1\", \"name\": \"A\"}, {\"id\": \"bl_2\", \"name\": \"B\"}]",
                ["Baselinker_PriceGroups"] = "[{\"id\": \"21\", \"name\": \"Detal\"}, {\"id\": \"22\", \"name\": \"Allegro\"}]"
            };
            // Merged keys override these defaults, which the products test uses to read through a
            // single price group.
            if (more != null)
                stored.Merge(JObject.FromObject(more));
            File.WriteAllText(SOLVONIX_Broker.Settings.FilePath, stored.ToString());
            return BrokerProxy.BrokerProxyFactory(StorePlatform.Baselinker);
        }

        public void Dispose()
        {
            settings.Dispose();
            host.Dispose();
            Directory.Delete(data, true);
        }

        [Fact]
        public void OrderListTakesConfirmedOrdersInTheStatusesUpToTheLimit()
        {
            var all = Connector().GetOrderListCommand(new List<int>(), new List<string>(), 10).Orders;
            var fresh = Connector().GetOrderListCommand(new List<int>(), new List<string> { "1" }, 10).Orders;
            var last = Connector().GetOrderListCommand(new List<int>(), new List<string>(), 1).Orders;

            // The newest confirmation comes first: 102, confirmed 900 s ago, before 101, confirmed
            // 3600 s ago. 103 is unconfirmed and left out.
            Assert.Equal(new[] { 102L, 101L }, all.Select(o => o.id));
            // 101's total is 2 × 24.6 + 12.3 delivery = 61.5.
            Assert.Equal(61.5m, all[1].total);
            // Status id 2 is named "Wysłane" in statuses.json.
            Assert.Equal("Wysłane", all[0].Status.name);
            // Filter "1" gives only 101, because 103, also in status 1, is unconfirmed.
            Assert.Equal(new[] { 101L }, fresh.Select(o => o.id));
            // With a limit of 1, the newest confirmed order, 102, is the one kept.
            Assert.Equal(new[] { 102L }, last.Select(o => o.id));
        }

        [Fact]
        public void OrderIsReadWithCustomersPositionsAndShopNotes()
        {
            // The template fills in admin_comments and invoice_id. PayuIdToShopNotes appends the
            // PayU payment's external id, and InvoiceSeries 5 matches the series of invoice 3001.
            var result = Connector(more: new { BaselinkerShopNotes = "{admin_comments} {invoice_id}", PayuIdToShopNotes = "true", InvoiceSeries = "5" })
                .GetOrdersCommand(new List<long> { 101, 999 }, null);
            var order = result.Orders.Single();

            // Payer data comes from the invoice fields, and shipping data from the delivery
            // fields.
            Assert.Equal("Firma", order.CustomerPayment.name);
            Assert.Equal("5250000000", order.CustomerPayment.vat_id);
            Assert.Equal("Warszawa", order.CustomerShipping.city);
            // A position is named by the product name plus its attributes, and the delivery method
            // follows as its own position.
            Assert.Equal(new[] { "Kubek czerwony", "InPost" }, order.Positions.Select(p => p.name));
            Assert.Equal(61.5m, order.total);
            Assert.Equal("VIP 3001 PayU: PAYU-77", order.shop_notes);
            // Order 999 does not exist. It becomes an error with that id, while 101 is still
            // returned.
            Assert.Equal(999, result.Errors.Single().id);
        }

        [Fact]
        public void DictionariesComeFromTheStatusListAndTheOrders()
        {
            var baselinker = Connector();

            Assert.Equal(new[] { "Nowe", "Wysłane", "Anulowane" }, baselinker.GetOrderStatusesCommand().Statuses.Select(s => s.name));
            // Payment and shipping ids follow the orders in turn, and 103, which has neither, adds
            // none.
            Assert.Equal(new[] { "PayU", "Przelew" }, baselinker.GetPaymentMethodsCommand().Payments.Select(p => p.id));
            Assert.Equal(new[] { "InPost", "DPD" }, baselinker.GetShippingMethodsCommand().ShippingMethods.Select(p => p.id));
        }

        [Fact]
        public void StatusImportMarkerAndPackageShowOnTheNextRead()
        {
            var baselinker = Connector(more: new { Baselinker_GetOrderPackages = "true" });

            // The flags hold a valid status, status 9, which the status list lacks, and unknown
            // order 999.
            var status = baselinker.SetOrderStatusCommand(new List<OrderStatusFlag>
            {
                new OrderStatusFlag { order_id = 101, status = "3" }, new OrderStatusFlag { order_id = 101, status = "9" }, new OrderStatusFlag { order_id = 999, status = "3" }
            });
            var imported = baselinker.SetOrdersAsImportedCommand(new List<OrderImportFlag> { new OrderImportFlag { order_id = 101, notes1 = "ZK 5/2026" } });
            var package = baselinker.SetOrderShippingNumber(101, "A-1", "PACZ123", "inpost");

            // Only the first succeeds; the other two fail as separate results, not as an
            // exception.
            Assert.Equal(new[] { true, false, false }, status.Results.Select(r => r.success));
            Assert.True(imported.Results.Single().success && package.success);
            // Filtering by the new status 3 finds 101, so the change was kept, and the imported
            // mark is shown.
            var listed = baselinker.GetOrderListCommand(new List<int>(), new List<string> { "3" }, 10).Orders.Single();
            Assert.True(listed.imported);
            // The package number is read back because Baselinker_GetOrderPackages is on.
            Assert.Equal("PACZ123", baselinker.GetOrdersCommand(new List<long> { 101 }, null).Orders.Single().tracking_number);
        }

        [Fact]
        public void ProductsAreReadAndWrittenThroughTheChosenWarehousesAndPriceGroups()
        {
            var baselinker = Connector();

            var list = baselinker.GetProductsListCommand(0, false).ProductListItem;
            var updated = baselinker.UpdateProductsCommand(new List<Product>
            {
                new Product { id = 501, local_id = 1, quantity = 9, Price = new Price { price_gross = 30 } },
                new Product { id = 502, local_id = 2, quantity = 4, Price = new Price { price_gross = 11 } }
            }, null, null, false, false, true, true, false, false, false, false, false, false, false, false, false, null);
            // This reads back through price group 22 alone, and adds the unknown id 999.
            var read = Connector(more: new { Baselinker_PriceGroups = "[{\"id\": \"22\", \"name\": \"Allegro\"}]" }).GetProductsCommand(new List<long> { 501, 502, 999 }, null, false, false, 0);

            Assert.Equal(new[] { "KUB-1", "TAL-2" }, list.Select(p => p.symbol));
            Assert.All(updated.Results, r => Assert.True(r.success));
            // 501 had 5 in bl_1 and 3 in bl_2. The 12 fits 9 written to bl_1 plus the untouched 3,
            // summed on read. 502 had 0 in bl_1 and reads 4.
            Assert.Equal(new decimal?[] { 12, 4 }, read.Products.Select(p => p.quantity));
            // Group 22 held 26 for 501 and nothing for 502, so 30 and 11 show that the gross price
            // was written to group 22 as well.
            Assert.Equal(new[] { 30m, 11m }, read.Products.Select(p => p.Price.price_gross));
            // The unknown product is an error with its id, beside the two products that were read.
            Assert.Equal(999, read.Errors.Single().id);
        }

        [Fact]
        public void InventoriesWarehousesAndPriceGroupsAreListed()
        {
            var baselinker = Connector();

            // Stores are the inventories by id, and warehouse ids carry their type prefix.
            Assert.Equal(new[] { "11", "12" }, baselinker.GetStoresCommand().Stores.Select(s => s.id));
            Assert.Equal(new[] { "bl_1", "bl_2" }, baselinker.GetWarehousesCommand().Stores.Select(s => s.id));
            Assert.Equal(new[] { "Detal", "Allegro" }, baselinker.GetPriceGroups().Stores.Select(s => s.name));
        }

        [Fact]
        public void TestReadsTheStatusesAndAWrongTokenIsRefused()
        {
            Connector().TestCommand();
            var ex = Assert.Throws<Exception>(() => Connector("WRONG").TestCommand());
            Assert.Contains("ERROR_BAD_TOKEN", ex.Message);
        }
    }
}
