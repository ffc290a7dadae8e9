/*
 * Holds the reply that lists the access scopes granted to the app; each scope is read only for its
 * handle string.
 */
using System.Collections.Generic;

namespace Shopify.Client.Types
{
    /// <summary>
    /// Reply of admin/oauth/access_scopes.json.
    /// </summary>
    public class AccessScopes
    {
        public IEnumerable<AccessScope> access_scopes { get; set; }

        public class AccessScope
        {
            public string handle { get; set; }
        }
    }
}
