/*
 * Returns payment methods as id-name pairs in a list that starts empty.
 */
using System.Collections.Generic;

namespace Broker.BrokerTypes
{
    public class GetPaymentMethodsCommandResult
    {
        public List<IdNamePair> Payments { get; set; } = new List<IdNamePair>();
    }
}
