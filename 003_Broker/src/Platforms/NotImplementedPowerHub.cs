/*
 * Exception for operations with no PowerHub implementation; its message names the platform from
 * StorePlatform.PowerHub and refers the user to support.
 */
using System;

namespace Broker.Platforms
{
    public class NotImplementedPowerHub : Exception
    {
        /// <summary>
        /// A null, empty or whitespace msg falls back to the generic text; otherwise msg is quoted
        /// at the front of the message.
        /// </summary>
        public NotImplementedPowerHub(string msg) : base(string.IsNullOrWhiteSpace(msg) ? $"Nie zaimplementowano dla platformy {StorePlatform.PowerHub:F}. Jeśli jesteś zainteresowany tą funkcją, skontaktuj się z support.example." : $"'{msg}' nie zaimplementowano dla platformy {StorePlatform.PowerHub:F}. Jeśli jesteś zainteresowany tą funkcją, skontaktuj się z support.example.")
        {
        }

        public NotImplementedPowerHub() : base($"Nie zaimplementowano dla platformy {StorePlatform.PowerHub:F}. Jeśli jesteś zainteresowany tą funkcją, skontaktuj się z support.example.")
        {
        }
    }
}
