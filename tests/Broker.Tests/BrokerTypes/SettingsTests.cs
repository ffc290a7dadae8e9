/*
 * Checks the Settings getters against a test file. Missing keys give null, 0, false or the
 * supplied default, prefix getters take the leading word of a value, and decimals accept a comma.
 */
using SOLVONIX_Broker;
using Xunit;

namespace Broker.Tests.BrokerTypes
{
    [Collection("Settings")]
    public class SettingsTests
    {
        /// <summary>
        /// A local enum shows that GetEnum maps the prefix by name into any enum type.
        /// </summary>
        enum IdField { SKU, EAN, ID }

        [Fact]
        public void Getters_read_the_file_with_defaults_for_missing_keys()
        {
            using (new SettingsFile("{\"IdFieldShop\":\"EAN - kod kreskowy\",\"InvoiceSeries\":\"7 Seria FV\",\"Rate\":\"8,5\",\"On\":\"true\"}"))
            {
                Assert.Null(Settings.GetString("Missing"));
                Assert.Equal(0, Settings.GetInt("Missing"));
                Assert.False(Settings.GetBool("Missing"));
                Assert.Equal(IdField.ID, Settings.GetEnum("Missing", IdField.ID));

                Assert.Equal("EAN", Settings.GetPrefixValue("IdFieldShop"));
                Assert.Equal(IdField.EAN, Settings.GetEnum("IdFieldShop", IdField.SKU));
                // The leading word of "7 Seria FV" parses to 7.
                Assert.Equal(7, Settings.GetPrefixValueInt("InvoiceSeries"));
                Assert.Equal(8.5m, Settings.GetDecimal("Rate"));
                Assert.True(Settings.GetBool("On"));
            }
        }
    }
}
