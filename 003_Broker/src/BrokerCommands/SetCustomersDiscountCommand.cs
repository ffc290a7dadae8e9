/*
 * Relay command sending the list of customer discounts under data.
 */
using Broker.BrokerTypes;
using System.Collections.Generic;

namespace Broker.BrokerCommands
{
    public class SetCustomersDiscountCommand : Command
    {
        public List<CustomerDiscount> CustomerDiscounts;
    }
}
