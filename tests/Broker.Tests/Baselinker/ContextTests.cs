/*
 * Checks how the Baselinker connector context fills its fields from the Settings file that
 * SettingsFile sets up. Built from the platform alone it keeps its defaults, the order limit
 * aside. With true as the second argument it reads the token, id field, page limit, tax rate,
 * inventory and warehouses. Any other platform makes the constructor throw.
 */
using System;
using Broker.Tests.BrokerTypes;
using Xunit;
using Context = BaselinkerHTTP.Context;

namespace Broker.Tests.Baselinker
{
    [Collection("Settings")]
    public class ContextTests
    {
        /// <summary>
        /// Values are stored as strings. Inventory and warehouses hold JSON inside them, and
        /// IdFieldShop is read by its leading word, so "EAN - kod" yields EAN.
        /// </summary>
        const string Stored = "{\"BaselinkerToken\":\"t-1\",\"IdFieldShop\":\"EAN - kod\",\"Baselinker_MaxProductPages\":\"0\"," +
            "\"Baselinker_Inventory\":\"{\\\"id\\\":\\\"9\\\",\\\"name\\\":\\\"Magazyn\\\"}\",\"Baselinker_Warehouses\":\"[{\\\"id\\\":\\\"bl_1\\\",\\\"name\\\":\\\"A\\\"}]\"," +
            "\"Baselinker_DefaultOrderLimit\":\"50\",\"BaselinkerDeliveryTaxRate\":\"8\"}";

        [Fact]
        public void Without_settings_the_defaults_apply_except_the_order_limit()
        {
            using (new SettingsFile(Stored))
            {
                var context = new Context(StorePlatform.Baselinker);

                Assert.Null(context.token);
                Assert.Equal(Context.ProductIdField.SKU, context.productIdField);
                Assert.Equal("https://api.baselinker.com/connector.php", context.endpoint);
                // Only the order limit comes from the file here: the stored 50 replaces the
                // default.
                Assert.Equal(50, context.default_order_limit);
            }
        }

        [Fact]
        public void From_settings_stored_values_replace_the_defaults()
        {
            using (new SettingsFile(Stored))
            {
                var context = new Context(StorePlatform.Baselinker, true);

                Assert.Equal("t-1", context.token);
                Assert.Equal(Context.ProductIdField.EAN, context.productIdField);
                // The stored page limit of 0 comes back as 250.
                Assert.Equal(250, context.maxProductPages);
                Assert.Equal(8m, context.deliveryTaxRate);
                Assert.Equal(new IdNamePair("9", "Magazyn"), context.inventory);
                Assert.Equal(new[] { new IdNamePair("bl_1", "A") }, context.warehouses);
                Assert.Equal("https://api.baselinker.com/connector.php", context.endpoint);
            }
        }

        [Fact]
        public void Another_platform_is_refused()
        {
            Assert.Throws<ArgumentException>(() => new Context(StorePlatform.Shoper));
        }
    }
}
