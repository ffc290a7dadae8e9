/*
 * Defines the exception that UpdateProductsCommand in Shopify.cs throws when a caller asks for a
 * field update it does not support. The Polish message names the platform.
 */
using System;

namespace Broker.Platforms
{
    public class NotImplementedShopify : Exception
    {
        /// <summary>
        /// A null, empty or whitespace msg gives the generic sentence; any other msg is quoted at
        /// the front. The F format writes the enum value's name.
        /// </summary>
        public NotImplementedShopify(string msg) : 
            base(String.IsNullOrWhiteSpace(msg)
                ? String.Format("Nie zaimplementowano dla platformy {0:F}. Jeśli jesteś zainteresowany tą funkcją, skontaktuj się z vendor.example.", global::StorePlatform.Shopify)
                : String.Format("'{0}' nie zaimplementowano dla platformy {1:F}. Jeśli jesteś zainteresowany tą funkcją, skontaktuj się z vendor.example.", msg, global::StorePlatform.Shopify))
        {
        }
    }
}
