/*
 * Tests the eBay broker end to end against a local StubHost that serves JSON files from a per-test
 * temp folder as the Trading API. The constructor seeds users, listed items and orders. Connector
 * writes the shared settings file and builds a fresh proxy from it. Each test drives the proxy's
 * list, read, status or error path, often checking what a later read returns. Dispose removes the
 * settings, the host and the folder.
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

namespace Broker.Tests.Ebay
{
    /// <summary>
    /// Every test class in the "Settings" collection writes the same settings file, so xUnit runs
    /// these classes one at a time instead of in parallel.
    /// </summary>
    [Collection("Settings")]
    public class EbayTests : IDisposable
    {
        /// <summary>
        /// A new Guid per instance, and xUnit creates a new instance for each test, so each test
        /// gets its own data folder.
        /// </summary>
        readonly string data = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        readonly StubHost host;
        readonly SettingsFile settings;

        // Starts the Trading API stand-in with the seller's token, three orders (1, 2 and 10 days old) and two listed items.
        public EbayTests()
        {
            var dir = Path.Combine(data, "ebay");
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, "users.json"), @"[{""UserID"": ""sklep_pl"", ""eBayAuthToken"": ""TOKEN""}]");
            // Item 13's EAN field holds "Does not apply" instead of a code, so its symbol has to
            // come from the UPC, as the read of the second order checks.
            File.WriteAllText(Path.Combine(dir, "items.json"), @"[{""ItemID"": ""12"", ""ProductListingDetails"": {""EAN"": ""5900000000028""}},
                {""ItemID"": ""13"", ""ProductListingDetails"": {""EAN"": ""Does not apply"", ""UPC"": ""012345678905""}}]");
            // The totals are built to add up: the first order's 70 is 2×20 + 10 + 5 for goods, 10
            // for shipping and 5 tax. The 10-day-old order lies outside the default days window.
            File.WriteAllText(Path.Combine(dir, "orders.json"), new JArray(
                Order("12-34", 1, "Completed", 70, "Jan Nowak",
                    @"{""Item"": {""ItemID"": ""11"", ""SKU"": ""KUB-1""}, ""Variation"": {""SKU"": ""KUB-1-B""}, ""QuantityPurchased"": 2, ""TransactionPrice"": {""#text"": 20},
                       ""Taxes"": {""TotalTaxAmount"": {""#text"": 5}}, ""Buyer"": {""Email"": ""jan@example.com""}}",
                    @"{""Item"": {""ItemID"": ""12""}, ""QuantityPurchased"": 1, ""TransactionPrice"": {""#text"": 10},
                       ""ShippingDetails"": {""ShipmentTrackingDetails"": [{""ShipmentTrackingNumber"": ""123"", ""ShippingCarrierUsed"": ""DHL""}]}}",
                    @"{""Item"": {""ItemID"": ""14"", ""SKU"": ""SZK-1""}, ""QuantityPurchased"": 1, ""TransactionPrice"": {""#text"": 5}}"),
                Order("56-78", 2, "Active", 15, "Anna Kowalska", @"{""Item"": {""ItemID"": ""13""}, ""QuantityPurchased"": 1, ""TransactionPrice"": {""#text"": 15}}"),
                Order("90-12", 10, "Completed", 30, "Ola Lis", @"{""Item"": {""ItemID"": ""11"", ""SKU"": ""KUB-1""}, ""QuantityPurchased"": 1, ""TransactionPrice"": {""#text"": 30}}")).ToString());
            host = new StubHost(0, data);
            settings = new SettingsFile();
        }

        // An order in the Trading API's shape, created the given days ago, with a 10.00 shipping line.
        static JObject Order(string id, int daysAgo, string status, decimal total, string name, params string[] transactions)
        {
            // CreatedTime is relative to UtcNow, so the day offsets hold whenever the tests run.
            return new JObject
            {
                ["OrderID"] = id,
                ["CreatedTime"] = DateTime.UtcNow.AddDays(-daysAgo),
                ["OrderStatus"] = status,
                ["Total"] = new JObject { ["@currencyID"] = "PLN", ["#text"] = total },
                ["CheckoutStatus"] = new JObject { ["PaymentMethod"] = "PayPal" },
                ["ShippingAddress"] = new JObject { ["Name"] = name, ["Country"] = "PL" },
                ["ShippingServiceSelected"] = new JObject { ["ShippingService"] = "Kurier", ["ShippingServiceCost"] = new JObject { ["#text"] = 10 } },
                ["TransactionArray"] = new JObject { ["Transaction"] = new JArray(transactions.Select(Transaction)) },
            };
        }

        // A transaction; one without a buyer gets an empty one, as the API sends it.
        static JObject Transaction(string json)
        {
            var transaction = JObject.Parse(json);
            transaction["Buyer"] = transaction["Buyer"] ?? new JObject();
            return transaction;
        }

        BrokerProxy Connector(string token = "TOKEN", JObject more = null)
        {
            // The Ebay_AppKey setting carries the seller token here; a token not found in
            // users.json makes the API answer with an authentication error.
            var values = new JObject { ["Ebay_ServerUrl"] = host.Url("ebay") + "ws/api.dll", ["Ebay_AppKey"] = token };
            // Extra options from a test are merged over the two base values before the file is
            // written.
            values.Merge(more);
            File.WriteAllText(SOLVONIX_Broker.Settings.FilePath, values.ToString());
            return BrokerProxy.BrokerProxyFactory(StorePlatform.Ebay);
        }

        public void Dispose()
        {
            settings.Dispose();
            host.Dispose();
            Directory.Delete(data, true);
        }

        [Fact]
        public void ListsTheNewestOrdersOfTheStatusesInTheDaysWindow()
        {
            var ebay = Connector();
            var statuses = new List<string> { "Completed", "Active" };

            // The third argument caps how many orders come back: with 10, both recent orders are
            // listed, newest first; with 1, only the one-day-old order remains.
            Assert.Equal(new[] { "12-34", "56-78" }, ebay.GetOrderListCommand(new List<int>(), statuses, 10).Orders.Select(o => o.sub_id));
            var newest = ebay.GetOrderListCommand(new List<int>(), statuses, 1).Orders.Single();
            Assert.Equal("12-34", newest.sub_id);
            Assert.Equal(70m, newest.total);
            Assert.Equal("Jan Nowak", newest.customer_name);
            // An Ebay_OrdersDaysOffset of 14 widens the window, so the 10-day-old Completed order
            // is listed after the newest one.
            var wider = Connector(more: new JObject { ["Ebay_OrdersDaysOffset"] = "14" });
            Assert.Equal(new[] { "12-34", "90-12" }, wider.GetOrderListCommand(new List<int>(), new List<string> { "Completed" }, 10).Orders.Select(o => o.sub_id));
        }

        [Fact]
        public void ReadsAListedOrderWithSymbolsFromVariationSkuThenItemSkuThenTheItem()
        {
            var ebay = Connector();
            var ids = ebay.GetOrderListCommand(new List<int>(), new List<string> { "Completed", "Active" }, 10).Orders.Select(o => o.id).ToList();

            var orders = ebay.GetOrdersCommand(ids, null).Orders;

            // Symbols resolve by precedence. The variation SKU beats the item SKU on the first
            // line. Item 12 has no SKU, so its EAN from items.json is used. The last two positions
            // are shipping and tax, which have no symbol.
            Assert.Equal(new[] { "KUB-1-B", "5900000000028", "SZK-1", null, null }, orders[0].Positions.Select(p => p.symbol));
            // Shipping becomes a 10.00 position and the 5.00 tax becomes a position named
            // Pakowanie, so the gross prices times their quantities add up to the total of 70.
            Assert.Equal(new[] { 20m, 10m, 5m, 10m, 5m }, orders[0].Positions.Select(p => p.Price.price_gross));
            Assert.Equal("Pakowanie", orders[0].Positions.Last().name);
            // Tracking is the carrier and the tracking number joined by a bar.
            Assert.Equal("DHL|123", orders[0].tracking_number);
            Assert.Equal("jan@example.com", orders[0].CustomerPayment.email);
            Assert.Equal("012345678905", orders[1].Positions[0].symbol);
        }

        [Fact]
        public void ReadsOrdersBySubIdWithoutTaxesWhenSkipped()
        {
            // With Ebay_SkipTaxes the tax line is dropped and the total falls from 70 to 65. The
            // unknown sub id 00-00 yields one error instead of failing the whole call.
            var result = Connector(more: new JObject { ["Ebay_SkipTaxes"] = "true" }).GetOrdersBySubIdsCommand(new List<string> { "12-34", "00-00" }, null);

            var order = result.Orders.Single();
            Assert.Equal(65m, order.total);
            Assert.DoesNotContain(order.Positions, p => p.name == "Pakowanie");
            Assert.Contains("00-00", result.Errors.Single().error);
        }

        [Fact]
        public void CompletesSalesAsPaidOrShippedSeenOnTheNextRead()
        {
            var ebay = Connector();
            var listed = ebay.GetOrderListCommand(new List<int>(), new List<string> { "Completed", "Active" }, 10).Orders;

            // Flags are applied in order, so the Cancelled flag meets an order already set to
            // InProcess and fails with a message naming that status.
            var results = ebay.SetOrderStatusCommand(new List<OrderStatusFlag>
            {
                new OrderStatusFlag { order_id = listed[0].id, status = "Shipped" },
                new OrderStatusFlag { order_id = listed[1].id, status = "InProcess" },
                new OrderStatusFlag { order_id = listed[1].id, status = "Cancelled" },
            }).Results;

            Assert.Equal(new[] { true, true, false }, results.Select(r => r.success));
            Assert.Contains("InProcess", results[2].message);
            // A fresh read shows the new statuses, and listing by Shipped finds only the first
            // order, so the change is stored by the API and not only reported in the results.
            Assert.Equal(new[] { "Shipped", "InProcess" }, ebay.GetOrdersCommand(listed.Select(o => o.id).ToList(), null).Orders.Select(o => o.Status.id));
            Assert.Equal("12-34", ebay.GetOrderListCommand(new List<int>(), new List<string> { "Shipped" }, 10).Orders.Single().sub_id);
        }

        [Fact]
        public void WrongTokenFailsWithTheApisError()
        {
            // Only the message is checked; it carries the API's own error text about the
            // authentication token.
            var ex = Assert.ThrowsAny<Exception>(() => Connector("ZLY").GetOrderListCommand(new List<int>(), new List<string> { "Completed" }, 10));
            Assert.Contains("authentication token", ex.Message);
        }
    }
}
