/*
 * Tests the Valrilix connector against a StubHost serving JSON files from a temporary folder,
 * using the shop's own ValriLixAPI client to check what writes left behind. Connector writes the
 * settings (service URL, API key and the field used to match products) before the factory creates
 * a proxy, so each call reflects its own arguments. The tests cover listing and reading orders,
 * the shop's states, payments and shipping, setting a state, creating a product once per symbol,
 * updating options matched by EAN or SKU, and a rejected API key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Broker.BrokerTypes;
using Broker.Tests.BrokerTypes;
using ElmeRio.pl.valrilix;
using Newtonsoft.Json.Linq;
using Stubs;
using Xunit;
using Product = Broker.BrokerTypes.Product;

namespace Broker.Tests.Valrilix
{
    /// <summary>
    /// Shares the Settings collection so no other class rewrites the settings file while these
    /// tests run.
    /// </summary>
    [Collection("Settings")]
    public class ValrilixTests : IDisposable
    {
        readonly string data = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        readonly StubHost host;
        readonly SettingsFile settings;

        // Starts the Valrilix stand-in with three states, three orders (two new, one in progress) and two products, a mug
        // with two options and a plate with one.
        public ValrilixTests()
        {
            Directory.CreateDirectory(Path.Combine(data, "valrilix"));
            // VKEY is the key that Connector and Stored send by default; a different key is
            // expected to fail.
            Write("auth", @"[{""api_key"": ""VKEY""}]");
            Write("states", @"[{""StateId"": 1, ""StateName"": ""Nowe""}, {""StateId"": 2, ""StateName"": ""W realizacji""}, {""StateId"": 3, ""StateName"": ""Wysłane""}]");
            // Order 501 is in state 1 with one item and paid delivery, 502 is in state 2, and 503
            // is in state 1 with no items. Order 504 has state 4, which the states file does not
            // define.
            Write("orders", @"[
                {""OrderId"": 501, ""StateId"": 1, ""CreatedOn"": ""2026-12-01T10:00:00"", ""Email"": ""jan@example.pl"", ""BillingFirstName"": ""Jan"", ""BillingSecondName"": ""Nowak"",
                 ""BillingCompany"": ""Nowak Sp. z o.o."", ""BillingTaxIdentifier"": ""5250001009"", ""BillingDocumentType"": ""invoice"", ""BillingAddres"": ""Długa 1"", ""BillingAddres3"": ""4"",
                 ""ShipmentPriceGross"": 12.30, ""ShipmentTaxRate"": 23, ""Payment"": {""PaymentId"": 4, ""Name"": ""Przelew""}, ""Delivery"": {""DeliveryId"": 7, ""Name"": ""Kurier""},
                 ""Items"": [{""Name"": ""Kubek"", ""SKU"": ""KUB-R"", ""ProductId"": 10, ""Quantity"": 2, ""UnitPriceGross"": 61.50, ""TotalPriceGross"": 123.00, ""TaxRate"": 23}]},
                {""OrderId"": 502, ""StateId"": 2, ""CreatedOn"": ""2026-12-02T10:00:00"", ""Email"": ""anna@example.pl"", ""ShipmentPriceGross"": 0, ""ShipmentTaxRate"": 23,
                 ""Payment"": {""PaymentId"": 5, ""Name"": ""Pobranie""}, ""Delivery"": {""DeliveryId"": 8, ""Name"": ""Paczkomat""},
                 ""Items"": [{""Name"": ""Talerz"", ""SKU"": ""TAL"", ""ProductId"": 11, ""Quantity"": 1, ""UnitPriceGross"": 21.60, ""TotalPriceGross"": 21.60, ""TaxRate"": 8}]},
                {""OrderId"": 503, ""StateId"": 1, ""CreatedOn"": ""2026-12-03T10:00:00"", ""ShipmentPriceGross"": 12.30, ""ShipmentTaxRate"": 23,
                 ""Payment"": {""PaymentId"": 4, ""Name"": ""Przelew""}, ""Delivery"": {""DeliveryId"": 7, ""Name"": ""Kurier""}, ""Items"": []},
                {""OrderId"": 504, ""StateId"": 4, ""CreatedOn"": ""2026-12-04T10:00:00"", ""Payment"": {""PaymentId"": 4, ""Name"": ""Przelew""}, ""Items"": []}]");
            // The mug's two options differ by SKU and EAN, while the plate's single option shares
            // the product's base SKU.
            Write("products", @"[
                {""ProductId"": 10, ""Name"": ""Kubek"", ""BaseSKU"": ""KUB"", ""OptionsList"": [
                    {""OptionId"": 100, ""ProductId"": 10, ""SKU"": ""KUB-R"", ""EAN"": ""5900000000011"", ""PriceGross"": 61.50, ""Stock"": 4},
                    {""OptionId"": 101, ""ProductId"": 10, ""SKU"": ""KUB-B"", ""EAN"": ""5900000000012"", ""PriceGross"": 61.50, ""Stock"": 0}]},
                {""ProductId"": 11, ""Name"": ""Talerz"", ""BaseSKU"": ""TAL"", ""OptionsList"": [{""OptionId"": 110, ""ProductId"": 11, ""SKU"": ""TAL"", ""PriceGross"": 21.60, ""Stock"": 7}]}]");
            host = new StubHost(0, data);
            settings = new SettingsFile();
        }

        /// <summary>
        /// Writes the JSON as given, unlike the Telvatro tests, so these literals use doubled
        /// quotes.
        /// </summary>
        void Write(string name, string json)
        {
            File.WriteAllText(Path.Combine(data, "valrilix", name + ".json"), json);
        }

        /// <summary>
        /// idField is stored as IdFieldShop and decides which product field the symbol is matched
        /// against; the EAN test passes "EAN".
        /// </summary>
        BrokerProxy Connector(string key = "VKEY", string idField = "SKU")
        {
            File.WriteAllText(SOLVONIX_Broker.Settings.FilePath, new JObject
            {
                ["ValrilixServiceUrl"] = host.Url("valrilix"), ["ValrilixApiKey"] = key, ["IdFieldShop"] = idField
            }.ToString());
            return BrokerProxy.BrokerProxyFactory(StorePlatform.Valrilix);
        }

        // The shop's products as its own service lists them.
        ElmeRio.pl.valrilix.Product Stored(string sku)
        {
            // Goes straight to the service's Api.asmx with the default key and expects exactly one
            // product for the base SKU, so Single throws if none or several match.
            return new ValriLixAPI { Url = host.Url("valrilix") + "Api.asmx", ApiKey = "VKEY" }.ProductsList(new ProductQuery { BaseSKU = sku }).Single();
        }

        public void Dispose()
        {
            settings.Dispose();
            host.Dispose();
            Directory.Delete(data, true);
        }

        [Fact]
        public void ListsTheOrdersOfTheAskedStatesUpToTheLimit()
        {
            var valrilix = Connector();

            // State 1 holds orders 501 and 503; order 504 has an unknown state and is not asked
            // for.
            var orders = valrilix.GetOrderListCommand(new List<int>(), new List<string> { "1" }, 10).Orders;
            // With states 1 and 2 and a limit of 2, only the first two matching orders, 501 and
            // 502, are expected.
            var limited = valrilix.GetOrderListCommand(new List<int>(), new List<string> { "1", "2" }, 2).Orders;

            Assert.Equal(new[] { 501L, 503L }, orders.Select(o => o.id));
            Assert.Equal("Nowe", orders[0].Status.name);
            // The customer name is first and last name, with the e-mail in brackets.
            Assert.Equal("Jan Nowak (jan@example.pl)", orders[0].customer_name);
            // The total is the item total plus shipping: 123.00 + 12.30 = 135.30.
            Assert.Equal(135.30m, orders[0].total);
            Assert.Equal(new[] { 501L, 502L }, limited.Select(o => o.id));
        }

        [Fact]
        public void ReadsOrdersWithTheirPositionsAndDelivery()
        {
            // Order 999 is unknown and is expected as an error naming that id, while 501 is still
            // read.
            var result = Connector().GetOrdersCommand(new List<long> { 501, 999 }, null);

            var order = result.Orders.Single();
            Assert.Equal("5250001009", order.CustomerPayment.vat_id);
            // The address joins BillingAddres and BillingAddres3 with a slash.
            Assert.Equal("Długa 1/4", order.CustomerPayment.address);
            // A BillingDocumentType of invoice shows up as want_invoice.
            Assert.True(order.want_invoice);
            // The item comes first, then a delivery position named after the delivery method.
            Assert.Equal(new[] { "KUB-R", "Kurier" }, order.Positions.Select(p => p.symbol ?? p.name));
            // Net prices come from gross and tax rate: 61.50 / 1.23 = 50 for the unit price, and
            // 12.30 / 1.23 = 10 for shipping.
            Assert.Equal(50m, order.Positions[0].Price.price_net);
            Assert.Equal(10m, order.Positions[1].Price.price_net);
            // The delivery position's remote id is the DeliveryId, 7.
            Assert.Equal(7, order.Positions[1].remote_id);
            Assert.Contains("999", result.Errors.Single().error);
        }

        [Fact]
        public void StatesPaymentsAndShippingComeFromTheShop()
        {
            var valrilix = Connector();

            Assert.Equal(new[] { "Nowe", "W realizacji", "Wysłane" }, valrilix.GetOrderStatusesCommand().Statuses.Select(s => s.name));
            Assert.Equal(new[] { "Przelew", "Pobranie" }, valrilix.GetPaymentMethodsCommand().Payments.Select(p => p.name));
            // Shipping method ids are the DeliveryIds of the orders' deliveries.
            Assert.Equal(new[] { "7", "8" }, valrilix.GetShippingMethodsCommand().ShippingMethods.Select(p => p.id));
        }

        [Fact]
        public void SetsAnOrdersStatusAndRefusesAnUnknownOne()
        {
            var valrilix = Connector();

            // State 3 exists, so the first flag succeeds with the state name as its message; state
            // 9 does not, so the second fails.
            var results = valrilix.SetOrderStatusCommand(new List<OrderStatusFlag> { new OrderStatusFlag { order_id = 502, status = "3" }, new OrderStatusFlag { order_id = 501, status = "9" } }).Results;

            Assert.True(results[0].success);
            Assert.Equal("Wysłane", results[0].message);
            Assert.False(results[1].success);
            // Reading state 3 afterwards shows that only order 502 was moved.
            Assert.Equal(new[] { 502L }, valrilix.GetOrderListCommand(new List<int>(), new List<string> { "3" }, 10).Orders.Select(o => o.id));
            Assert.Equal(host.Url("valrilix") + "_admin/Orders/OrderDetails.aspx?id=502", valrilix.GetOrderUrl(502, null));
        }

        [Fact]
        public void CreatesAProductWithItsBasicOptionOnceBySymbol()
        {
            var valrilix = Connector();
            var product = new Product { local_id = 1, symbol = "MIS", name = "Miska", quantity = 3, Price = new Price { price_gross = 15.38m, vat_rate = 23 } };

            // The same product is sent twice; the first call creates it and reports the product id
            // and option id joined by a slash.
            var created = valrilix.CreateProductsCommand(new List<Product> { product }, null, null, null).Results.Single();
            var again = valrilix.CreateProductsCommand(new List<Product> { product }, null, null, null).Results.Single();

            // The ids 12 and 111 follow the highest ids in the products file, 11 and 110.
            Assert.Equal("12/111", created.message);
            // Stored reads the new product back from the service by its base SKU.
            var stored = Stored("MIS");
            Assert.Equal("Miska", stored.Name);
            Assert.Equal(3, stored.OptionsList.Single().Stock);
            Assert.Equal(15.38m, stored.OptionsList.Single().PriceGross);
            Assert.False(again.success);
            // The second call finds the symbol already in use and names the existing product's id.
            Assert.Contains("Istnieje już produkt o SKU = 'MIS' (12)", again.message);
        }

        [Fact]
        public void UpdatesAnOptionsPriceAndStockByItsEan()
        {
            // With EAN as the shop id field, each symbol below is an EAN; the first matches the
            // mug's second option and the second matches nothing.
            var valrilix = Connector(idField: "EAN");
            var products = new List<Product>
            {
                new Product { local_id = 1, symbol = "5900000000012", name = "Kubek duży", quantity = 9, Price = new Price { price_gross = 49.20m } },
                new Product { local_id = 2, symbol = "5900000000099", quantity = 1, Price = new Price { price_gross = 1m } }
            };

            // The reply for a matched option is the product id and option id, here 10/101.
            var results = valrilix.UpdateProductsCommand(products, null, null, true, false, true, true, false, false, false, false, false, false, false, false, false, null).Results;

            Assert.Equal("10/101", results[0].message);
            var mug = Stored("KUB");
            Assert.Equal("Kubek duży", mug.Name);
            // Only the matched option's stock and price change, so the first option keeps 4 and
            // 61.50, and the product takes the new name.
            Assert.Equal(new[] { 4, 9 }, mug.OptionsList.Select(o => o.Stock));
            Assert.Equal(new[] { 61.50m, 49.20m }, mug.OptionsList.Select(o => o.PriceGross));
            Assert.False(results[1].success);
            Assert.Contains("Nie znaleziono wariantu o EAN = '5900000000099'", results[1].message);
            // With the default SKU field, TAL matches the plate's only option; only a name is
            // given, and the rename is expected to succeed.
            var renamed = Connector().UpdateProductsCommand(new List<Product> { new Product { local_id = 3, symbol = "TAL", name = "Talerz głęboki" } },
                null, null, true, false, false, false, false, false, false, false, false, false, false, false, false, null).Results.Single();
            Assert.True(renamed.success, renamed.message);
            Assert.Equal("Talerz głęboki", Stored("TAL").Name);
        }

        [Fact]
        public void AWrongKeyGetsTheServicesFault()
        {
            // The service's fault text is expected to appear in the exception message.
            var ex = Assert.ThrowsAny<Exception>(() => Connector("wrong").GetOrderStatusesCommand());
            Assert.Contains("Nieprawidłowy klucz API", ex.Message);
        }
    }
}
