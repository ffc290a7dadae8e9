/*
 * Returns categories in a list that starts empty, not null.
 */
using System.Collections.Generic;

namespace Broker.BrokerTypes
{
    public class GetCategoriesCommandResult
    {
        public List<Category> Categories { get; set; } = new List<Category>();
    }
}
