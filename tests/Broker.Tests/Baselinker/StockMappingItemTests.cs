/*
 * Checks parsing of stock mapping text: the store id and name come before ";;", then
 * comma-separated stocks follow. An entry like "1>Główny" gives an id and a name, a bare "2"
 * serves as both, and text with no stocks part throws.
 */
using System;
using SOLVONIX;
using Xunit;

namespace Broker.Tests.Baselinker
{
    public class StockMappingItemTests
    {
        [Fact]
        public void DeserializeFromString_reads_store_and_stocks()
        {
            var item = StockMappingItem.DeserializeFromString("5;;Sklep;;1>Główny,2");

            Assert.Equal(new IdNamePair("5", "Sklep"), item.store);
            Assert.Equal(new[] { new IdNamePair("1", "Główny"), new IdNamePair("2", "2") }, item.stocks);
        }

        [Fact]
        public void DeserializeFromString_rejects_text_without_stocks()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => StockMappingItem.DeserializeFromString("5;;Sklep"));
        }
    }
}
