/*
 * Runs the relay connector (StorePlatform.RTCLOUD) against a stub host seeded with two orders,
 * three products forming one main product with two variants, the relay's settings and its
 * dictionaries. Connector points BrokerUrl at the stub with a given secret, and the tests cover
 * order import and marking, context settings, customers, stores, cancellations, packs and
 * variants, invoices, upgrades, raw JSON upload and a refused secret. Several tests write through
 * the proxy and then read back through it to check that the change was kept. Each test has its own
 * folder and host, removed in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Broker.BrokerTypes;
using Broker.Tests.BrokerTypes;
using Newtonsoft.Json.Linq;
using Stubs;
using Xunit;

namespace Broker.Tests.Relay
{
    /// <summary>
    /// Shares the settings file with the other connector test classes, so xUnit must not run them
    /// alongside this one.
    /// </summary>
    [Collection("Settings")]
    public class RelayTests : IDisposable
    {
        readonly string data = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        readonly StubHost host;
        readonly SettingsFile settings;

        // Starts the relay stand-in with two orders and the store's settings, and points BrokerUrl at it with the given secret.
        public RelayTests()
        {
            Directory.CreateDirectory(Path.Combine(data, "relay"));
            // The tests connect with this same value; TestCommand with any other value is refused
            // with 403.
            File.WriteAllText(Path.Combine(data, "relay", "secret.txt"), "S3CRET");
            File.WriteAllText(Path.Combine(data, "relay", "orders.json"), @"[
                {""id"": 7, ""Status"": {""id"": ""new"", ""name"": ""Nowe""}, ""total"": 12.30, ""CustomerPayment"": {""first_name"": ""Jan"", ""last_name"": ""Nowak""}},
                {""id"": 8, ""Status"": {""id"": ""sent"", ""name"": ""Wysłane""}, ""total"": 5}]");
            File.WriteAllText(Path.Combine(data, "relay", "settings.json"), @"{""IdFieldShop"": ""EAN"", ""Stores"": [1, 2], ""ShopUrl"": ""https://sklep.example/""}");
            // Product 1 is a main product; 2 and 3 are its variants with quantities 2 and 3 and
            // gross prices 90 and 80.
            File.WriteAllText(Path.Combine(data, "relay", "products.json"), @"[{""id"": 1, ""symbol"": ""KOS"", ""description"": ""Kosz"", ""quantity"": 0, ""Price"": {""price_gross"": 100}},
                {""id"": 2, ""parent_id"": 1, ""is_variant"": true, ""quantity"": 2, ""Price"": {""price_gross"": 90}}, {""id"": 3, ""parent_id"": 1, ""is_variant"": true, ""quantity"": 3, ""Price"": {""price_gross"": 80}}]");
            File.WriteAllText(Path.Combine(data, "relay", "categories.json"), @"[{""id"": 1, ""name"": ""Kuchnia"", ""store_id"": 1}, {""id"": 2, ""name"": ""Ogród"", ""store_id"": 2}]");
            File.WriteAllText(Path.Combine(data, "relay", "stores.json"), @"[{""id"": ""1"", ""name"": ""Sklep""}]");
            File.WriteAllText(Path.Combine(data, "relay", "warehouses.json"), @"[{""id"": ""M1"", ""name"": ""Magazyn""}]");
            File.WriteAllText(Path.Combine(data, "relay", "payment_methods.json"), @"[{""id"": ""P"", ""name"": ""Przelew""}]");
            File.WriteAllText(Path.Combine(data, "relay", "shipping_methods.json"), @"[{""id"": ""K"", ""name"": ""Kurier""}]");
            File.WriteAllText(Path.Combine(data, "relay", "customer_groups.json"), @"[{""id"": ""H"", ""name"": ""Hurt""}]");
            host = new StubHost(0, data);
            settings = new SettingsFile();
        }

        BrokerProxy Connector(string secret)
        {
            // Built with JObject, so the URL and the secret are JSON-escaped.
            File.WriteAllText(SOLVONIX_Broker.Settings.FilePath, new JObject { ["BrokerUrl"] = host.Url("relay"), ["BrokerSecret"] = secret }.ToString());
            return BrokerProxy.BrokerProxyFactory(StorePlatform.RTCLOUD);
        }

        public void Dispose()
        {
            settings.Dispose();
            host.Dispose();
            Directory.Delete(data, true);
        }

        [Fact]
        public void ImportsNewOrdersAndMarksThemImported()
        {
            var relay = Connector("S3CRET");

            var listed = relay.GetOrderListCommand(new List<int>(), new List<string> { "new" }, 10).Orders;
            var order = relay.GetOrdersCommand(listed.Select(o => o.id).ToList(), null).Orders.Single();
            var marked = relay.SetOrdersAsImportedCommand(new List<OrderImportFlag> { new OrderImportFlag { order_id = order.id, notes1 = "ZK 1/2026" } });

            // Only order 7 has status new.
            Assert.Equal(new[] { 7L }, listed.Select(o => o.id));
            // The customer name is the payer's first and last name joined by a space.
            Assert.Equal("Jan Nowak", listed[0].customer_name);
            Assert.Equal(12.30m, order.total);
            Assert.True(marked.Results.Single().success);
            // The second listing shows the import flag and the note set above as the document.
            var relisted = relay.GetOrderListCommand(new List<int>(), new List<string> { "new" }, 10).Orders.Single();
            Assert.True(relisted.imported);
            Assert.Equal("ZK 1/2026", relisted.document);
        }

        [Fact]
        public void ContextSettingsCarryTheRelaysFields()
        {
            var settings = Connector("S3CRET").GetContextSettingsCommand();

            // The values come from the relay's settings.json; Stores there has two entries.
            Assert.Equal("EAN", (string)settings["IdFieldShop"]);
            Assert.Equal(2, settings["Stores"].Count());
        }

        [Fact]
        public void CustomerIsCreatedOnceUnlessOverwritten()
        {
            var relay = Connector("S3CRET");
            var customers = new List<Customer> { new Customer { id = "5", symbol = "K1", name = "Jan Nowak", vat_id = "123" } };

            // Customer id 5 comes back as a number; the same customer again without the last flag
            // fails and names symbol K1, and with the flag set it is written over and gives
            // message 1 again.
            var created = relay.CreateCustomersCommand(customers, false, "nip", false).Results.Single();
            var again = relay.CreateCustomersCommand(customers, false, "nip", false).Results.Single();
            var overwritten = relay.CreateCustomersCommand(customers, false, "nip", true).Results.Single();

            Assert.Equal(new object[] { 5L, true, "1" }, new object[] { created.id, created.success, created.message });
            Assert.False(again.success);
            Assert.Contains("K1", again.message);
            Assert.Equal("1", overwritten.message);
        }

        [Fact]
        public void DiscountAndStatusNeedAKnownCustomer()
        {
            var relay = Connector("S3CRET");

            var discount = relay.SetCustomersDiscountCommand(new List<CustomerDiscount> { new CustomerDiscount() }).Results.Single();
            var status = relay.SetCustomersStatusCommand(new List<SetCustomerStatusItem> { new SetCustomerStatusItem() }).Results.Single();

            // A default item has id 0, which matches no customer, so both calls fail and the
            // discount message names ID 0.
            Assert.Equal(new[] { false, false }, new[] { discount.success, status.success });
            Assert.Equal("Brak pozycji o ID 0", discount.message);
        }

        [Fact]
        public void StoreListsComeFromTheRelayAndCategoriesByStore()
        {
            var relay = Connector("S3CRET");

            // Store 2 keeps only its own category; 0 returns both categories.
            Assert.Equal(new[] { "Ogród" }, relay.GetCategoriesCommand(2).Categories.Select(c => c.name));
            Assert.Equal(2, relay.GetCategoriesCommand(0).Categories.Count);
            Assert.Equal("Sklep", relay.GetStoresCommand().Stores.Single().name);
            Assert.Equal("M1", relay.GetWarehousesCommand().Stores.Single().id);
            Assert.Equal("Przelew", relay.GetPaymentMethodsCommand().Payments.Single().name);
            Assert.Equal("Kurier", relay.GetShippingMethodsCommand().ShippingMethods.Single().name);
            Assert.Equal("Hurt", relay.GetCustomerGroupsCommand().CustomerGroups.Single().name);
            Assert.NotNull(relay.GetLanguagesCommand());
            Assert.NotNull(relay.GetEnvitonmentStatus());
        }

        [Fact]
        public void CancelledOrdersAreTheOrdersInTheStatusesAskedFor()
        {
            var relay = Connector("S3CRET");

            // With the second argument 1 only order 7 comes back, even though 8 is in a listed
            // status; after 8 is moved to new, with 0 both come back.
            var cancelled = relay.GetCancelledOrdersCommand(new List<string> { "sent", "new" }, 1).Results;
            relay.SetOrderStatusCommand(new List<OrderStatusFlag> { new OrderStatusFlag { order_id = 8, status = "new" } });

            // Each result pairs the order id with its current status name.
            Assert.Equal("7 Nowe", String.Join(",", cancelled.Select(r => r.id + " " + r.message)));
            Assert.Equal("7 Nowe,8 Nowe", String.Join(",", relay.GetCancelledOrdersCommand(new List<string> { "sent", "new" }, 0).Results.Select(r => r.id + " " + r.message)));
        }

        [Fact]
        public void PacksVariableProductsAndSymbolsShowOnTheProductList()
        {
            var relay = Connector("S3CRET");

            // New records take the next free ids after 1 to 3: the pack gets 4, the variable
            // product 5.
            var pack = relay.CreateProductPacksCommand(new List<ProductPack> { new ProductPack() }).Results.Single();
            var variable = relay.CreateVariableProductsCommand(new List<VariableProduct> { new VariableProduct() }, 2).Results.Single();
            // Product 2 exists and takes the symbol; product 9 does not exist, so its assignment
            // fails.
            var assigned = relay.AssignProductSymbolCommand(new List<ProductSymbolAssignment> { new ProductSymbolAssignment { product_id = 2, symbol = "KOS-S" }, new ProductSymbolAssignment { product_id = 9 } });

            Assert.Equal(new[] { "4", "5" }, new[] { pack.message, variable.message });
            Assert.Equal(new[] { true, false }, assigned.Results.Select(r => r.success));
            var list = relay.GetProductsListCommand(0, false).ProductListItem;
            Assert.True(list.Single(p => p.id == 4).is_pack);
            Assert.Equal("KOS-S", list.Single(p => p.id == 2).symbol);
            // With the second argument true the list is 2, 3, 4, 5 and product 1 is left out.
            Assert.Equal(new[] { 2L, 3L, 4L, 5L }, relay.GetProductsListCommand(0, true).ProductListItem.Select(p => p.id));
            // Only product 5 was created with 2 as the second argument of
            // CreateVariableProductsCommand.
            Assert.Equal(new[] { 5L }, relay.GetProductsListCommand(2, false).ProductListItem.Select(p => p.id));
        }

        [Fact]
        public void MainProductTakesItsVariantsQuantityAndLowestPrice()
        {
            var relay = Connector("S3CRET");

            var results = relay.UpdateFinalVariantDataCommand().Results;

            // Only product 1 has variants, so it is the one product updated.
            Assert.Equal(new[] { 1L }, results.Select(r => r.id));
            var main = relay.GetProductsCommand(new List<long> { 1 }, null, false, false, 0).Products.Single();
            // Quantity 5 = variants 2 + 3, and the price is the lower of 90 and 80.
            Assert.Equal(new[] { 5m, 80m }, new[] { main.quantity.Value, main.Price.price_gross });
            // With these read flags the description comes back null.
            Assert.Null(main.description);
        }

        [Fact]
        public void InvoiceNumberAndFileAreKeptOnTheOrder()
        {
            var relay = Connector("S3CRET");

            var uploaded = relay.UploadInvoicesCommand(new List<OrderInvoice> { new OrderInvoice { order_id = 7, local_invoice_number = "FV 1", pdfInvoce = new byte[] { 37, 80 } }, new OrderInvoice { order_id = 9 } });
            var numbered = relay.SetOrderInvoiceNumber(8, "FV 2");

            // Order 9 is not seeded, so its invoice fails.
            Assert.Equal(new[] { true, false }, uploaded.Results.Select(r => r.success));
            Assert.True(numbered.success);
            var orders = relay.GetOrdersCommand(new List<long> { 7, 8 }, null).Orders;
            // The invoice number from the upload and the one set directly are both kept as
            // extended properties.
            Assert.Equal(new[] { "FV 1", "FV 2" }, orders.Select(o => o.ExtendedProperties["invoice_number"].ToString()));
            // The file is kept as the Base64 of the uploaded bytes.
            Assert.Equal(Convert.ToBase64String(new byte[] { 37, 80 }), orders[0].ExtendedProperties["invoice_file"]);
        }

        [Fact]
        public void UpgradeFilesAreKeptAndUrlsUseTheShopAddress()
        {
            var relay = Connector("S3CRET");

            var files = relay.UpgradeBrokerCommand(new List<UpgradeBrokerCommandItem> { new UpgradeBrokerCommandItem(), new UpgradeBrokerCommandItem() }).Results;

            // Each upgrade item gets the next id, starting at 1.
            Assert.Equal(new[] { 1L, 2L }, files.Select(f => f.id));
            // Both URLs are built from ShopUrl in the relay's settings.json.
            Assert.Equal("https://sklep.example/product/3", relay.GetProductUrl(3, true));
            Assert.Equal("https://sklep.example/order/7", relay.GetOrderUrl(7, null));
        }

        [Fact]
        public void UploadedJsonIsKeptAndInvalidJsonRefused()
        {
            var relay = Connector("S3CRET");
            // UploadJSON is looked up by name on the runtime type, so exceptions from it arrive
            // wrapped in TargetInvocationException.
            var upload = relay.GetType().GetMethod("UploadJSON");

            var results = (CommandResults)upload.Invoke(relay, new object[] { @"{""orders"": [7]}", "orders" });

            Assert.Equal("1 True", String.Join(",", results.Results.Select(r => r.id + " " + r.success)));
            var ex = Assert.Throws<TargetInvocationException>(() => upload.Invoke(relay, new object[] { "{orders", "orders" }));
            // Text that is not JSON is refused by the relay, and the 400 status appears in the
            // inner message.
            Assert.Contains("400", ex.InnerException.Message);
        }

        [Fact]
        public void WrongSecretThrowsWithTheRelaysAnswer()
        {
            var ex = Assert.Throws<Exception>(() => Connector("wrong").TestCommand());
            // The relay's 403 answer is carried into the exception message.
            Assert.Contains("403", ex.Message);
        }
    }
}
