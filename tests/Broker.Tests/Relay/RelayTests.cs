using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Broker.BrokerTypes;
using Broker.Tests.BrokerTypes;
using Newtonsoft.Json.Linq;
using Stubs;
using Xunit;

namespace Broker.Tests.Relay
{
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
            File.WriteAllText(Path.Combine(data, "relay", "secret.txt"), "S3CRET");
            File.WriteAllText(Path.Combine(data, "relay", "orders.json"), @"[
                {""id"": 7, ""Status"": {""id"": ""new"", ""name"": ""Nowe""}, ""total"": 12.30, ""CustomerPayment"": {""first_name"": ""Jan"", ""last_name"": ""Nowak""}},
                {""id"": 8, ""Status"": {""id"": ""sent"", ""name"": ""Wysłane""}, ""total"": 5}]");
            File.WriteAllText(Path.Combine(data, "relay", "settings.json"), @"{""IdFieldShop"": ""EAN"", ""Stores"": [1, 2]}");
            host = new StubHost(0, data);
            settings = new SettingsFile();
        }

        BrokerProxy Connector(string secret)
        {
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

            Assert.Equal(new[] { 7L }, listed.Select(o => o.id));
            Assert.Equal("Jan Nowak", listed[0].customer_name);
            Assert.Equal(12.30m, order.total);
            Assert.True(marked.Results.Single().success);
            var relisted = relay.GetOrderListCommand(new List<int>(), new List<string> { "new" }, 10).Orders.Single();
            Assert.True(relisted.imported);
            Assert.Equal("ZK 1/2026", relisted.document);
        }

        [Fact]
        public void ContextSettingsCarryTheRelaysFields()
        {
            var settings = Connector("S3CRET").GetContextSettingsCommand();

            Assert.Equal("EAN", (string)settings["IdFieldShop"]);
            Assert.Equal(2, settings["Stores"].Count());
        }

        [Fact]
        public void WrongSecretThrowsWithTheRelaysAnswer()
        {
            var ex = Assert.Throws<Exception>(() => Connector("wrong").TestCommand());
            Assert.Contains("403", ex.Message);
        }
    }
}
