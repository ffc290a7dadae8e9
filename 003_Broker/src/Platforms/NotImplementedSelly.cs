/*
 * Exception that the Selly proxy throws for unsupported commands; its message names the platform
 * from StorePlatform.Selly and refers the user to support.
 */
using System;

namespace Broker.Platforms
{
    public class NotImplementedSelly : Exception
    {
        /// <summary>
        /// A null, empty or whitespace msg falls back to the generic text; otherwise msg is quoted
        /// at the front of the message.
        /// </summary>
        public NotImplementedSelly(string msg) : base(string.IsNullOrWhiteSpace(msg) ? $"Nie zaimplementowano dla platformy {StorePlatform.Selly:F}. Jeśli jesteś zainteresowany tą funkcją, skontaktuj się z support.example." : $"'{msg}' nie zaimplementowano dla platformy {StorePlatform.Selly:F}. Jeśli jesteś zainteresowany tą funkcją, skontaktuj się z support.example.")
        {
        }

        public NotImplementedSelly() : base($"Nie zaimplementowano dla platformy {StorePlatform.Selly:F}. Jeśli jesteś zainteresowany tą funkcją, skontaktuj się z support.example.")
        {
        }
    }
}
