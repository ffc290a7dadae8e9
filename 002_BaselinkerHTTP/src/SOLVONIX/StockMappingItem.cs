/*
 * Holds one store and its stocks as id/name pairs, and rebuilds such a mapping from one string:
 * store id, ";;", store name, ";;", then comma-separated "id>name" stock entries. ToString gives a
 * readable summary and is not the format the parser reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLVONIX {
    public class StockMappingItem {
        const string Separator = ";;";
        public IdNamePair store { get; set; }
        public List<IdNamePair> stocks { get; set; }

        public StockMappingItem() {
            store = new IdNamePair();
            stocks = new List<IdNamePair>();
        }


        public override string ToString() {
            return $"Sklep #{store} - {string.Join(", ", stocks)}";
        }

        /// <summary>
        /// Any failure, such as null text or fewer than three pieces, is rethrown as
        /// ArgumentOutOfRangeException wrapping the cause.
        /// </summary>
        public static StockMappingItem DeserializeFromString(string text) {
            var result = new StockMappingItem();
            string[] pieces;
            try {
                pieces = text.Split(new string[] { Separator }, StringSplitOptions.None);
                result.store.id = pieces[0];
                result.store.name = pieces[1];
                // Pieces after the third are ignored.
                result.stocks = pieces[2].Split(new char[] { ',' })
                                .Select(i => {
                                    var s = new IdNamePair();
                                    // First and last segments around '>' are used, so "3>Main>X"
                                    // gives id "3", name "X", and "7" gives both "7".
                                    s.id = i.Split(new char[] { '>' }).First();
                                    s.name = i.Split(new char[] { '>' }).Last();
                                    return s;
                                }).ToList();
            }
            catch (Exception ex) {
                throw new ArgumentOutOfRangeException("Błąd deserializacji", ex);
            }
            return result;
        }
    }
}
