/*
 * Holds the shop's locations reply; each location is read only for its id and whether it is
 * active.
 */
using System.Collections.Generic;

namespace Shopify.Client.Types
{
    /// <summary>
    /// Reply of locations.json.
    /// </summary>
    public class Locations
    {
        public IEnumerable<Location> locations { get; set; }

        public class Location
        {
            public long id { get; set; }
            public bool active { get; set; }
        }
    }
}
