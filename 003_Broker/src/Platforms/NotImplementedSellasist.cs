/*
 * Defines the exception for features that do not exist on the Sellasist platform. Its Polish
 * message is fixed, and any text the caller gives is placed before it.
 */
using Broker.BrokerTypes;
using System;

namespace Broker.Platforms
{
    [Serializable]
    class NotImplementedSellasist : NotImplementedException
    {
        const string message = "Nie zaimplementowano dla platformy Sellasist. Jeśli jesteś zainteresowany tą funkcją, skontaktuj się z vendor.example";

        public NotImplementedSellasist() : base(message) {}
        /// <summary>
        /// The caller text comes first, then ": " and the constant. For example, "Ceny" gives
        /// "Ceny: " followed by the fixed notice.
        /// </summary>
        public NotImplementedSellasist(string message) : base(message + ": " + NotImplementedSellasist.message) { }
    }
}
