/*
 * Runs the Sellasist connector against a stub host seeded with statuses, orders whose dates are
 * relative to now, products with and without variants, categories and the shop's lists. Connector
 * writes the shop URL, the API key, the PDF field id and the shipping tax mode, plus any extra
 * members, and returns a fresh proxy. The tests cover the date window, order reading with shipping
 * and the leftover as positions, write-back of status, note and invoice, order and document
 * upload, product listing, creation and update, store and group sources, and a wrong key. Each
 * test has its own folder and host, removed in Dispose.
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

namespace Broker.Tests.Sellasist
{
    /// <summary>
    /// Shares the settings file with the other connector test classes, so xUnit must not run them
    /// alongside this one.
    /// </summary>
    [Collection("Settings")]
    public class SellasistTests : IDisposable
    {
        readonly string data = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        readonly StubHost host;
        readonly SettingsFile settings;

        // Starts the Sellasist stand-in with three orders (one older than the date window), two products (one with
        // variants) and the shop's lists.
        public SellasistTests()
        {
            var dir = Path.Combine(data, "sellasist");
            Directory.CreateDirectory(dir);
            // The default key in Connector is this same value; any other key gets a 401 answer.
            File.WriteAllText(Path.Combine(dir, "apikey.txt"), "K3Y");
            // Order dates are computed from now so the window tests do not age: orders 1 and 2 are
            // 2 and 3 days old, order 3 is 60.
            Func<int, string> daysAgo = d => DateTime.Now.AddDays(-d).ToString("yyyy-MM-dd HH:mm:ss");
            File.WriteAllText(Path.Combine(dir, "statuses.json"), @"[{""id"": 1, ""name"": ""Nowe""}, {""id"": 2, ""name"": ""Wysłane""}]");
            File.WriteAllText(Path.Combine(dir, "orders.json"), @"[
                {""id"": 1, ""date"": """ + daysAgo(2) + @""", ""status"": {""id"": 1, ""name"": ""Nowe""}, ""total"": 60, ""comment"": ""Szybko"", ""email"": ""jan@example.com"",
                 ""payment"": {""name"": ""Przelew"", ""currency"": ""PLN""}, ""bill_address"": {""name"": ""Jan"", ""surname"": ""Nowak"", ""street"": ""Polna"", ""home_number"": ""5"", ""flat_number"": ""3""},
                 ""carts"": [{""id"": 11, ""symbol"": ""A-1"", ""name"": ""Kubek"", ""quantity"": 2, ""price"": 10, ""tax_rate"": 8}, {""id"": 12, ""symbol"": ""B-2"", ""name"": ""Talerz"", ""quantity"": 1, ""price"": 20, ""tax_rate"": 23}],
                 ""shipment"": {""id"": 5, ""name"": ""Kurier"", ""total"": 15}},
                {""id"": 2, ""date"": """ + daysAgo(3) + @""", ""status"": {""id"": 2, ""name"": ""Wysłane""}, ""total"": 5, ""payment"": {""name"": ""przelew""}},
                {""id"": 3, ""date"": """ + daysAgo(60) + @""", ""status"": {""id"": 1, ""name"": ""Nowe""}, ""total"": 7, ""payment"": {""name"": ""Pobranie""}}]");
            // Field id 4 is the one Connector passes as Sellasist_PdfFieldId, so the invoice PDF
            // is stored under faktura_pdf.
            File.WriteAllText(Path.Combine(dir, "additional_fields.json"), @"[{""id"": 4, ""name"": ""faktura_pdf""}]");
            File.WriteAllText(Path.Combine(dir, "products.json"), @"[
                {""id"": 1, ""title"": ""Kubek"", ""symbol"": ""A-1"", ""price"": 12.3, ""vat"": 23, ""status"": 1, ""quantity"": 5, ""category_id"": 3, ""categories"": [{""id"": 2}, {""id"": 3}],
                 ""description"": [{""datacell_name"": ""description"", ""content"": ""Biały""}], ""images"": [{""original"": ""http://img/1.jpg"", ""thumb_url"": ""http://img/1t.jpg""}]},
                {""id"": 2, ""title"": ""Koszulka"", ""symbol"": ""K"", ""price"": 30, ""vat"": 23, ""status"": 1, ""variants"": [{""id"": 21, ""symbol"": ""K-S"", ""price"": 0}, {""id"": 22, ""symbol"": ""K-M"", ""price"": 35}]}]");
            File.WriteAllText(Path.Combine(dir, "categories.json"), @"[{""id"": 2, ""parent"": null, ""title"": ""Kuchnia""}, {""id"": 3, ""parent"": 2, ""title"": ""Kubki""}]");
            File.WriteAllText(Path.Combine(dir, "storages.json"), @"[{""id"": 1, ""title"": ""Główny""}]");
            File.WriteAllText(Path.Combine(dir, "suppliers.json"), @"[{""id"": 7, ""name"": ""Hurtownia""}]");
            File.WriteAllText(Path.Combine(dir, "additional_price_fields.json"), @"[{""id"": 1, ""name"": ""Cena hurtowa""}]");
            host = new StubHost(0, data);
            settings = new SettingsFile();
        }

        BrokerProxy Connector(string key = "K3Y", string more = "")
        {
            // ShippingTaxMode max gives the shipping position the highest VAT rate among the
            // order's lines; more is spliced in before the closing brace and must start with a
            // comma.
            File.WriteAllText(SOLVONIX_Broker.Settings.FilePath, @"{""Sellasist_ShopUrl"": """ + host.Url("sellasist") + @""", ""Sellasist_ApiKey"": """ + key + @""",
                ""Sellasist_PdfFieldId"": ""4"", ""Sellasist_ShippingTaxMode"": ""max""" + more + "}");
            return BrokerProxy.BrokerProxyFactory(StorePlatform.Sellasist);
        }

        public void Dispose()
        {
            settings.Dispose();
            host.Dispose();
            Directory.Delete(data, true);
        }

        [Fact]
        public void ListsOrdersOfTheStatusesWithinTheDateWindow()
        {
            var orders = Connector().GetOrderListCommand(new List<int>(), new List<string> { "1" }, 10).Orders;

            // Orders 1 and 3 have status 1, but order 3 is 60 days old and outside the default
            // window.
            Assert.Equal(new[] { 1L }, orders.Select(o => o.id));
            Assert.Equal("Jan Nowak (jan@example.com)", orders[0].customer_name);
            // A 90-day offset takes in order 3, and with both statuses all three orders are
            // listed.
            Assert.Equal(3, Connector(more: @", ""Sellasist_OrdersDateOffset"": ""90""").GetOrderListCommand(new List<int>(), new List<string> { "1", "2" }, 10).Orders.Count);
        }

        [Fact]
        public void ReadsAnOrderWithShippingAtTheHighestRateAndTheRestAsExtraCost()
        {
            // The unknown order 99 is reported in Errors and does not abort the read.
            var result = Connector().GetOrdersCommand(new List<long> { 1, 99 }, null);

            var order = result.Orders.Single();
            // The address is street, then home number / flat number.
            Assert.Equal("Polna 5/3", order.CustomerPayment.address);
            // With no delivery address the same Customer object serves as both payer and shipping
            // address.
            Assert.Same(order.CustomerPayment, order.CustomerShipping);
            Assert.Equal(new[] { "A-1", "B-2", null, null }, order.Positions.Select(p => p.symbol));
            // The shipping position takes 23, the highest of the cart rates 8 and 23, and its
            // price is the shipment total 15.
            Assert.Equal(23m, order.Positions[2].Price.vat_rate);
            Assert.Equal(15m, order.Positions[2].Price.price_gross);
            // The last position is the leftover: total 60 − carts (2×10 + 20 = 40) − shipping 15 =
            // 5.
            Assert.Equal(5m, order.Positions[3].Price.price_gross);
            Assert.Equal(99, result.Errors.Single().id);
        }

        [Fact]
        public void StatusesAndPaymentMethodsComeFromTheShop()
        {
            var sellasist = Connector();

            Assert.Equal(new[] { "1:Nowe", "2:Wysłane" }, sellasist.GetOrderStatusesCommand().Statuses.Select(s => s.id + ":" + s.name));
            // One entry is expected although the seeded orders name three payments: two differ
            // only in letter case, and the third is on the 60-day-old order.
            Assert.Equal(new[] { "Przelew" }, sellasist.GetPaymentMethodsCommand().Payments.Select(p => p.id));
        }

        [Fact]
        public void WritesStatusMarkerAndInvoiceBack()
        {
            var sellasist = Connector();

            // Status 9 is not in statuses.json, so the change for order 2 fails.
            var status = sellasist.SetOrderStatusCommand(new List<OrderStatusFlag> { new OrderStatusFlag { order_id = 1, status = "2" }, new OrderStatusFlag { order_id = 2, status = "9" } });
            var marked = sellasist.SetOrdersAsImportedCommand(new List<OrderImportFlag> { new OrderImportFlag { order_id = 1, notes1 = "ZK 1/2026" } });
            var invoice = sellasist.UploadInvoicesCommand(new List<OrderInvoice> { new OrderInvoice { order_id = 1, pdfInvoce = new byte[] { 37, 80 } } });

            Assert.Equal(new[] { true, false }, status.Results.Select(r => r.success));
            // The success message is the name of the new status.
            Assert.Equal("Wysłane", status.Results[0].message);
            Assert.True(marked.Results.Single().success && invoice.Results.Single().success);
            var order = sellasist.GetOrderListCommand(new List<int>(), new List<string> { "2" }, 10).Orders.Single(o => o.id == 1);
            // The note is appended to the order's existing comment after a newline.
            Assert.Equal("Szybko\nZK 1/2026", order.notes);
            // The field holds the Base64 of the two bytes uploaded above, under the name of the
            // configured field id.
            Assert.Equal("JVA=", sellasist.GetOrdersCommand(new List<long> { 1 }, null).Orders[0].ExtendedProperties["faktura_pdf"]);
            Assert.Equal(host.Url("sellasist") + "admin/orders/edit/1", sellasist.GetOrderUrl(1, null));
        }

        [Fact]
        public void UploadedOrderIsListed()
        {
            var sellasist = Connector();
            // UploadOrder returns the new order's id, which the reads below use.
            var id = sellasist.UploadOrder(new Order
            {
                date = DateTime.Now, Status = new IdNamePair("1", "Nowe"), total = 20, payment_method = "Karta",
                CustomerPayment = new Customer { first_name = "Ewa", last_name = "Lis" },
                Positions = { new OrderPosition { type = OrderPosition.PositionType.product, symbol = "A-1", quantity = 2, Price = new Price { price_gross = 10, vat_rate = 23 } } },
            });

            var order = sellasist.GetOrdersCommand(new List<long> { id }, null).Orders.Single();
            // The order is dated now and has status 1, so the default window lists it.
            Assert.Contains(id, sellasist.GetOrderListCommand(new List<int>(), new List<string> { "1" }, 10).Orders.Select(o => o.id));
            Assert.Equal("A-1", order.Positions.Single().symbol);
            Assert.Equal("Ewa", order.CustomerPayment.first_name);
        }

        [Fact]
        public void DocumentIsUploadedForAKnownOrderOnly()
        {
            var sellasist = Connector();
            var upload = sellasist.GetType().GetMethod("UploadDocument");

            // Order 1 exists, so this call must not throw.
            upload.Invoke(sellasist, new object[] { new SellasistClient.REST.Types.Invoices.PostRequest { order_id = 1, number = "FV 1/2026", file = "JVBERi0=" } });

            // Order 9 does not exist; the 404 from the shop surfaces inside the
            // TargetInvocationException that reflection adds.
            var ex = Assert.Throws<System.Reflection.TargetInvocationException>(() => upload.Invoke(sellasist, new object[] { new SellasistClient.REST.Types.Invoices.PostRequest { order_id = 9 } }));
            Assert.Contains("404", ex.InnerException.Message);
        }

        [Fact]
        public void ListsAndReadsProductsAndVariants()
        {
            var sellasist = Connector();

            var list = sellasist.GetProductsListCommand(0, false).ProductListItem;
            var products = sellasist.GetProductsCommand(new List<long> { 1 }, new List<long> { 21 }, true, true, 0).Products;

            // A product with variants is listed by its variants' symbols, and the main product K
            // itself is left out.
            Assert.Equal(new[] { "A-1", "K-S", "K-M" }, list.Select(p => p.symbol));
            // category_id 3 comes first, then 2 from the categories list, with 3 not repeated.
            Assert.Equal(new[] { 3, 2 }, products[0].categories);
            Assert.Equal("Biały", products[0].description);
            // The image URL is the thumbnail, not the original.
            Assert.Equal(new[] { "http://img/1t.jpg" }, products[0].image_urls);
            // Variant 21 has price 0, so its parent's price 30 is used, and its model is the
            // parent's symbol.
            Assert.Equal(30m, products[1].Price.price_gross);
            Assert.Equal("K", products[1].model);
            // A category with a null parent is reported with parent id 0.
            Assert.Equal(new[] { "0:Kuchnia", "2:Kubki" }, sellasist.GetCategoriesCommand(0).Categories.Select(c => c.parent_id + ":" + c.name));
            // The URL of variant 22 is the edit page of its parent product 2, on the variants tab.
            Assert.EndsWith("admin/catalog_products/edit/2#tab_5", sellasist.GetProductUrl(22, true));
        }

        [Fact]
        public void CreatesNewSymbolsAndUpdatesProductsAndVariants()
        {
            var sellasist = Connector();

            var created = sellasist.CreateProductsCommand(new List<Product>
            {
                new Product { local_id = 1, symbol = "C-3", name = "Miska", Price = new Price { price_gross = 8, vat_rate = 23 }, categories = new List<int> { 3 } },
                new Product { local_id = 2, symbol = "A-1", name = "Kubek" },
            }, null, null, null);
            var updated = sellasist.UpdateProductsCommand(new List<Product>
            {
                new Product { local_id = 1, symbol = "C-3", Price = new Price { price_gross = 9, vat_rate = 23 }, quantity = 4 },
                new Product { local_id = 2, symbol = "K-M", Price = new Price { price_gross = 40 }, quantity = 1 },
            }, null, null, false, false, true, true, false, false, false, false, false, false, false, false, false, null);

            // C-3 is new and gets id 3, the next after products 1 and 2; A-1 already exists, so
            // its creation fails.
            Assert.Equal(new[] { true, false }, created.Results.Select(r => r.success));
            Assert.Equal("3", created.Results[0].message);
            // Updates are matched on symbol: C-3 is product 3, and K-M is variant 22 of product 2,
            // reported as 22 [2].
            Assert.Equal(new[] { "3", "22 [2]" }, updated.Results.Select(r => r.message));
            var products = sellasist.GetProductsCommand(new List<long> { 3 }, new List<long> { 22 }, false, false, 0).Products;
            Assert.Equal(new[] { 9m, 40m }, products.Select(p => p.Price.price_gross));
            // The update sets no categories, so product 3 keeps category 3 from its creation.
            Assert.Equal(new[] { 3 }, products[0].categories);
        }

        [Fact]
        public void StoresAreStoragesOrSuppliersAndCustomerGroupsArePriceFields()
        {
            Assert.Equal("Główny", Connector().GetStoresCommand().Stores.Single().name);
            // With Sellasist_StockMappingSuppliers true the stores come from the suppliers instead
            // of the storages.
            Assert.Equal("Hurtownia", Connector(more: @", ""Sellasist_StockMappingSuppliers"": ""true""").GetStoresCommand().Stores.Single().name);
            // Customer groups are read from the additional price fields.
            Assert.Equal("Cena hurtowa", Connector().GetCustomerGroupsCommand().CustomerGroups.Single().name);
        }

        [Fact]
        public void WrongKeyFailsWithTheShopsAnswer()
        {
            var ex = Assert.Throws<Exception>(() => Connector("wrong").GetOrderStatusesCommand());

            // The message carries both the 401 status and the text of the shop's answer.
            Assert.Contains("401", ex.Message);
            Assert.Contains("Invalid API key", ex.Message);
        }
    }
}
