/*
 * Checks both BrokerProxy factories and GetMinimumConfig for each platform. The platform factory
 * builds a connector whose class name is compared. The config page that connector returns is fed
 * to the page factory, which must build the same class, and six platforms share the SOLVONIX
 * connector. Selly has no connector, so all three entry points throw NotImplementedException.
 */
using System;
using Broker.BrokerTypes;
using Broker.Tests.BrokerTypes;
using Xunit;

namespace Broker.Tests.Broker
{
    [Collection("Settings")]
    public class FactoryTests
    {
        // The settings without which a connector's constructor throws.
        const string settings = "{\"FtpHost\":\"127.0.0.1\",\"FtpUser\":\"u\",\"FtpPassword\":\"p\"}";

        [Theory]
        [InlineData(StorePlatform.SOLVONIX, "SOLVONIX")]
        [InlineData(StorePlatform.RTCLOUD, "SOLVONIX")]
        [InlineData(StorePlatform.RTEKNO, "SOLVONIX")]
        [InlineData(StorePlatform.Vapsi, "SOLVONIX")]
        [InlineData(StorePlatform.Elyoom, "SOLVONIX")]
        [InlineData(StorePlatform.BIGBANG_NET, "SOLVONIX")]
        [InlineData(StorePlatform.Shoper, "Shoper")]
        [InlineData(StorePlatform.Baselinker, "Baselinker")]
        [InlineData(StorePlatform.IAI, "IAI")]
        [InlineData(StorePlatform.PlikCsv, "FTP")]
        [InlineData(StorePlatform.Shoplo, "Shoplo")]
        [InlineData(StorePlatform.Ebay, "Ebay")]
        [InlineData(StorePlatform.Codarius, "Codarius")]
        [InlineData(StorePlatform.Telvatro, "Telvatro")]
        [InlineData(StorePlatform.Allegro, "Allegro")]
        [InlineData(StorePlatform.EasyUploader, "EasyUploader")]
        [InlineData(StorePlatform.Shopify, "Shopify")]
        [InlineData(StorePlatform.Skyshop, "Skyshop")]
        [InlineData(StorePlatform.Valrilix, "Valrilix")]
        [InlineData(StorePlatform.Sellasist, "Sellasist")]
        [InlineData(StorePlatform.Erpbox, "Erpbox")]
        public void Both_factories_give_the_platform_its_connector(StorePlatform platform, string connector)
        {
            // The settings file is in place before either connector is built. Because the using
            // blocks are nested, it is restored only after both connectors are disposed.
            using (new SettingsFile(settings))
            using (var proxy = BrokerProxy.BrokerProxyFactory(platform))
            using (var fromPage = BrokerProxy.BrokerProxyFactory(proxy.GetConfigPage()))
            {
                Assert.Equal(connector, proxy.GetType().Name);
                Assert.Equal(connector, fromPage.GetType().Name);
            }
            // Runs after the settings file is gone, so the minimum keys do not depend on stored
            // settings.
            Assert.NotEmpty(BrokerProxy.GetMinimumConfig(platform));
        }

        [Fact]
        public void A_platform_without_a_connector_is_refused_by_both_factories()
        {
            Assert.Throws<NotImplementedException>(() => BrokerProxy.BrokerProxyFactory(StorePlatform.Selly));
            // A page naming Selly fails the same way as the platform value itself.
            Assert.Throws<NotImplementedException>(() => BrokerProxy.BrokerProxyFactory(new ConfigPage { storePlatform = StorePlatform.Selly }));
        }

        [Fact]
        public void Minimum_settings_list_the_relay_keys_and_pairs_for_Allegro()
        {
            // A relay platform needs just these two keys, in this order.
            Assert.Equal(new[] { "BrokerUrl", "BrokerSecret" }, BrokerProxy.GetMinimumConfig(StorePlatform.Elyoom));
            // Every Allegro entry holds exactly one '|', so it splits into two parts.
            Assert.All(BrokerProxy.GetMinimumConfig(StorePlatform.Allegro), k => Assert.Equal(2, k.Split('|').Length));
            Assert.Throws<NotImplementedException>(() => BrokerProxy.GetMinimumConfig(StorePlatform.Selly));
        }
    }
}
