/*
 * Runs the Skyshop connector against a StubHost, which is given a fresh temporary directory of
 * JSON files written by the constructor. Connector writes the service URL, API key, request rate,
 * id field and order page cap into the shared settings file, and only then calls
 * BrokerProxyFactory. Each test drives one command and often reads the shop back to see that a
 * change was stored. Amounts here are plain decimals, not hundredths, so "135.00" is asserted as
 * 135.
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

namespace Broker.Tests.Skyshop
{
    /// <summary>
    /// Shares the Settings collection with ShoploTests, so xUnit never runs them at the same time
    /// over the one settings file.
    /// </summary>
    [Collection("Settings")]
    public class SkyshopTests : IDisposable
    {
        /// <summary>
        /// There is one folder per instance, and xUnit makes an instance per test, so updates in
        /// one test stay out of the others.
        /// </summary>
        readonly string data = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        readonly StubHost host;
        readonly SettingsFile settings;

        // Starts the Skyshop stand-in with key K1, two statuses, two orders in status 1 and 2 plus 120 short ones in
        // status 3, and two products, the second with two variants.
        public SkyshopTests()
        {
            var dir = Path.Combine(data, "skyshop");
            Directory.CreateDirectory(dir);
            // TestCommand reports version, not api_version, as StoreVersion. Any key other than K1
            // is refused.
            File.WriteAllText(Path.Combine(dir, "shop.json"), @"[{""APIkey"": ""K1"", ""shop_name"": ""Sklep"", ""version"": ""5.2"", ""api_version"": ""1.4""}]");
            File.WriteAllText(Path.Combine(dir, "order_statuses.json"), @"[{""status_id"": ""1"", ""status_name"": ""Nowe""}, {""status_id"": ""2"", ""status_name"": ""Wysłane""}]");
            File.WriteAllText(Path.Combine(dir, "payment_methods.json"), @"[{""payment_id"": ""1"", ""payment_name"": ""Przelew""}, {""payment_id"": ""2"", ""payment_name"": ""Pobranie""}]");
            // Orders 101 and 102 are written out in full. String.Join adds orders 1001 to 1120 in
            // status 3, each with only an id, a date and a status, which brings the total to 122.
            File.WriteAllText(Path.Combine(dir, "orders.json"), @"[
                {""order_id"": 101, ""order_number"": ""SK/101"", ""order_date"": ""2026-01-05 10:00:00"", ""order_status_id"": ""1"", ""order_total"": ""135.00"",
                 ""order_email"": ""jan@example.com"", ""order_shipping_cost"": ""15.00"", ""order_shipping_tax"": ""23"", ""billing"": {""firstname"": ""Jan"", ""lastname"": ""Nowak""},
                 ""order_products"": [{""prod_id"": 1, ""prod_symbol"": ""KUB-1"", ""prod_amount"": ""2"", ""prod_price"": ""60.00"", ""prod_tax"": ""23""}]},
                {""order_id"": 102, ""order_number"": ""SK/102"", ""order_date"": ""2026-01-06 11:30:00"", ""order_status_id"": ""2"", ""order_total"": ""40.00""}, "
                + String.Join(", ", Enumerable.Range(1, 120).Select(i => @"{""order_id"": " + (1000 + i) + @", ""order_date"": ""2026-02-01"", ""order_status_id"": ""3""}")) + "]");
            // Product 1 is the KUB-1 that the symbol update targets. Variant 21 carries the EAN
            // that the EAN update targets.
            File.WriteAllText(Path.Combine(dir, "products.json"), @"[
                {""prod_id"": 1, ""prod_name"": ""Kubek"", ""prod_symbol"": ""KUB-1"", ""prod_ean"": ""5900000000011"", ""prod_price"": ""30.00"", ""prod_amount"": ""10"", ""prod_tax"": ""23"", ""prod_desc"": ""Kubek 300 ml""},
                {""prod_id"": 2, ""prod_name"": ""Talerz"", ""prod_symbol"": ""TAL-1"", ""prod_price"": ""40.00"", ""prod_tax"": ""23"", ""variants"": [
                    {""var_id"": 21, ""var_symbol"": ""TAL-1-B"", ""var_ean"": ""5900000000035"", ""var_price"": ""42.00"", ""var_amount"": ""3""},
                    {""var_id"": 22, ""var_symbol"": ""TAL-1-C"", ""var_price"": ""44.00"", ""var_amount"": ""2""}]}]");
            host = new StubHost(0, data);
            settings = new SettingsFile();
        }

        /// <summary>
        /// The tests expect maxOrderPages 0 to leave the order list uncapped and 1 to cap it at one
        /// page. idField chooses what the product updates match on.
        /// </summary>
        BrokerProxy Connector(string key = "K1", string idField = "SKU", int maxOrderPages = 0)
        {
            File.WriteAllText(SOLVONIX_Broker.Settings.FilePath, new JObject { ["SkyshopServiceUrl"] = host.Url("skyshop"), ["SkyshopApiKey"] = key, ["SkyshopRequestRate"] = "1000", ["IdFieldShop"] = idField, ["SkyshopMaxOrderPages"] = maxOrderPages.ToString() }.ToString());
            return BrokerProxy.BrokerProxyFactory(StorePlatform.Skyshop);
        }

        public void Dispose()
        {
            settings.Dispose();
            host.Dispose();
            Directory.Delete(data, true);
        }

        /// <summary>
        /// Builds an update that carries only symbol, EAN, quantity and gross price, with no VAT
        /// rate.
        /// </summary>
        static Product Update(long local_id, string symbol, string ean, decimal price, decimal quantity)
        {
            return new Product { local_id = local_id, symbol = symbol, ean = ean, quantity = quantity, Price = new Price { price_gross = price } };
        }

        /// <summary>
        /// The price argument goes in as the sixth flag and the seventh flag is always on, with
        /// every other flag off. The last update test sends a different set of flags directly.
        /// </summary>
        CommandResults UpdateProducts(BrokerProxy skyshop, bool price, params Product[] products)
        {
            return skyshop.UpdateProductsCommand(products.ToList(), null, null, false, false, price, true, false, false, false, false, false, false, false, false, false, null);
        }

        [Fact]
        public void OrderListFiltersByStatusUpToTheLimitAndTheMaxOrderPages()
        {
            var skyshop = Connector();

            // Only status 1 is asked for, so 102 and the status 3 orders drop out.
            var listed = skyshop.GetOrderListCommand(new List<int>(), new List<string> { "1" }, 10).Orders.Single();

            Assert.Equal(101, listed.id);
            Assert.Equal("Jan Nowak", listed.customer_name);
            Assert.Equal("Nowe", listed.Status.name);
            // An empty status list filters nothing: 2 + 120 = 122 orders, all under the limit of
            // 1000.
            Assert.Equal(122, skyshop.GetOrderListCommand(new List<int>(), new List<string>(), 1000).Orders.Count);
            // The limit caps the 120 matching orders at 5.
            Assert.Equal(5, skyshop.GetOrderListCommand(new List<int>(), new List<string> { "3" }, 5).Orders.Count);
            // With one order page allowed, only 100 of the 120 status 3 orders come back, so a
            // page holds 100 orders here.
            Assert.Equal(100, Connector(maxOrderPages: 1).GetOrderListCommand(new List<int>(), new List<string> { "3" }, 1000).Orders.Count);
        }

        [Fact]
        public void OrdersComeWithTheirLinesAndAnErrorForAnUnknownId()
        {
            // 999 is reported in Errors while 101 still comes back.
            var result = Connector().GetOrdersCommand(new List<long> { 101, 999 }, null);

            var order = result.Orders.Single();
            Assert.Equal(135m, order.total);
            Assert.Equal("jan@example.com", order.CustomerPayment.email);
            // prod_amount 2 × prod_price 60 gives 120. order_shipping_cost 15 becomes a SHIPPING
            // position after the product line.
            Assert.Equal(new[] { 120m, 15m }, order.Positions.Select(p => p.quantity * p.Price.price_gross));
            Assert.Equal(OrderPosition.PositionType.SHIPPING, order.Positions[1].type);
            Assert.Equal(999, result.Errors.Single().id);
        }

        [Fact]
        public void StatusesAndPaymentMethodsComeFromTheShop()
        {
            var skyshop = Connector();

            Assert.Equal(new[] { "1:Nowe", "2:Wysłane" }, skyshop.GetOrderStatusesCommand().Statuses.Select(s => s.id + ":" + s.name));
            Assert.Equal(new[] { "1:Przelew", "2:Pobranie" }, skyshop.GetPaymentMethodsCommand().Payments.Select(p => p.id + ":" + p.name));
        }

        [Fact]
        public void SetOrderStatusShowsOnTheNextReadAndRefusesAnUnknownStatus()
        {
            var skyshop = Connector();

            // 101 moves to status 2. 102 asks for 9, which order_statuses.json lacks.
            var results = skyshop.SetOrderStatusCommand(new List<OrderStatusFlag> { new OrderStatusFlag { order_id = 101, status = "2" }, new OrderStatusFlag { order_id = 102, status = "9" } }).Results;

            Assert.Equal(new[] { true, false }, results.Select(r => r.success));
            // 102 was already in status 2 and stays there after the refusal, and 101 joins it.
            Assert.Equal(new long[] { 101, 102 }, skyshop.GetOrderListCommand(new List<int>(), new List<string> { "2" }, 10).Orders.Select(o => o.id));
        }

        [Fact]
        public void ProductListHasEachVariantAsAnItem()
        {
            var items = Connector().GetProductsListCommand(0, false).ProductListItem;

            // Products come first and their variants after them: 1 and 2, then 21 and 22.
            Assert.Equal(new long[] { 1, 2, 21, 22 }, items.Select(i => i.id));
            // A variant item points to its product through parent_id, and the product item lists
            // its variant ids.
            Assert.Equal(2, items[3].parent_id);
            Assert.Equal(new long[] { 21, 22 }, items[1].variant_ids);
        }

        [Fact]
        public void ProductsAreReadWithTheAskedVariantsAndDescriptions()
        {
            // Product 2 is asked for with only variant 22, so 22 is returned in its place and 21
            // is skipped. Product 1 has no variants and comes back as itself.
            var products = Connector().GetProductsCommand(new List<long> { 1, 2 }, new List<long> { 22 }, true, false, 0).Products;

            Assert.Equal(new long?[] { 1, 22 }, products.Select(p => p.id));
            Assert.Equal("Kubek 300 ml", products[0].description);
            Assert.Equal("TAL-1-C", products[1].symbol);
            // Price and quantity come from var_price and var_amount, not from the product's 40.00.
            Assert.Equal(44m, products[1].Price.price_gross);
            Assert.Equal(2m, products[1].quantity);
        }

        [Fact]
        public void UpdateProductsSetsPriceAndAmountBySymbolOrEan()
        {
            // These are matched by symbol with price on. KUB-1 gets 33.5 and 7, while NOPE matches
            // nothing and fails.
            var bySymbol = UpdateProducts(Connector(), true, Update(5, "KUB-1", null, 33.5m, 7), Update(6, "NOPE", null, 1, 1)).Results;
            // With idField EAN, the EAN of variant 21 decides the match over the KUB-1 symbol.
            // Price is off, so only the amount changes.
            var byEan = UpdateProducts(Connector(idField: "EAN"), false, Update(7, "KUB-1", "5900000000035", 99, 9)).Results;

            Assert.Equal(new[] { true, false }, bySymbol.Select(r => r.success));
            Assert.True(byEan.Single().success);
            var products = Connector().GetProductsCommand(new List<long> { 1, 2 }, new List<long> { 21 }, false, false, 0).Products;
            // Product 1 shows the symbol update. Variant 21 keeps its 42 but takes the amount 9,
            // so neither update touched the other's target.
            Assert.Equal(new[] { 33.5m, 42m }, products.Select(p => p.Price.price_gross));
            Assert.Equal(new decimal?[] { 7, 9 }, products.Select(p => p.quantity));
            // ThrowsAny accepts any exception type. With the tenth flag on and the seventh off,
            // the connector is expected to refuse the update with a message containing the checked
            // word.
            Assert.Contains("wagi", Assert.ThrowsAny<Exception>(() => Connector().UpdateProductsCommand(new List<Product> { Update(8, "KUB-1", null, 1, 1) },
                null, null, false, false, true, false, false, false, true, false, false, false, false, false, false, null)).Message);
        }

        [Fact]
        public void TestCommandGivesTheShopNameAndVersion()
        {
            var test = Connector().TestCommand();

            Assert.Equal("Sklep", test.StoreName);
            // StoreVersion is shop.json's version 5.2, not its api_version 1.4.
            Assert.Equal("5.2", test.StoreVersion);
        }

        [Fact]
        public void WrongApiKeyFailsWithTheShopsError()
        {
            // Assert.Throws needs exactly Exception. The test expects the shop's own error text
            // for a wrong key to be passed through in the message.
            var ex = Assert.Throws<Exception>(() => Connector("ZLY").TestCommand());
            Assert.Contains("Nieprawidłowy klucz API", ex.Message);
        }
    }
}
