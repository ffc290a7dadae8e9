using System.Collections.Generic;

namespace Broker
{
    /// <summary>
    /// Rejestr wersji brokerów dla wszystkich platform.
    /// </summary>
    public class BrokerVersionRegistry
    {
        /// <summary>
        /// Słownik wersji brokerów per platforma sklepowa.
        /// </summary>
        public static readonly Dictionary<StorePlatform, int> PlatformVersions = new Dictionary<StorePlatform, int>
        {
            { StorePlatform.Allegro, 1},
            { StorePlatform.Allegrorest, 1 },
            { StorePlatform.Baselinker, 1 },
            { StorePlatform.Codarius, 1 },
            { StorePlatform.Ebay, 1},
            { StorePlatform.Erli, 1 },
            { StorePlatform.Erpbox, 1 },
            { StorePlatform.Iai, 1 },
            { StorePlatform.IaiRest, 1 },
            { StorePlatform.Iai2, 1 },
            { StorePlatform.Valrilix, 1 },
            { StorePlatform.PowerHub, 1 },
            { StorePlatform.Sellasist, 1 },
            { StorePlatform.Selly, 1 },
            { StorePlatform.Shirtless, 1 },
            { StorePlatform.Shopify, 1 },
            { StorePlatform.Shoper, 1 },
            { StorePlatform.Shoplo, 1 },
            { StorePlatform.Skyshop, 1 },
            { StorePlatform.Selesto, 1},
            { StorePlatform.Telvatro, 1 },
            { StorePlatform.Telvatro2, 1 },
            { StorePlatform.Sote, 1 },
            { StorePlatform.Temu, 1 },
            { StorePlatform.Ftp, 1 },
            { StorePlatform.NONE, 1 },
        };
    }
}
