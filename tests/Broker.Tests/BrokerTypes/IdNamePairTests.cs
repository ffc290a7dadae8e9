/*
 * Checks that IdNamePair compares by value, so a list finds an equal pair built separately, and
 * that names differing only in case do not match.
 */
using System.Collections.Generic;
using Xunit;

namespace Broker.Tests.BrokerTypes
{
    public class IdNamePairTests
    {
        [Fact]
        public void Contains_matches_pairs_by_value()
        {
            var payments = new List<IdNamePair> { new IdNamePair("przelew", "przelew") };

            Assert.Contains(new IdNamePair("przelew", "przelew"), payments);
            Assert.DoesNotContain(new IdNamePair("przelew", "Przelew"), payments);
        }
    }
}
