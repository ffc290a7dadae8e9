/*
 * Defines an exception for operations that are not implemented on the Selesto store platform. Its
 * message names StorePlatform.Selesto through the enum "F" format, which prints the member name.
 * The constructor that takes a message falls back to generic wording when the message is null,
 * empty or whitespace.
 */
using System;

namespace Broker.Platforms
{
    public class NotImplementedSelesto : Exception
    {

        /// <summary>
        /// Wyjątek zgłaszany gdy jakaś metoda domyślna platformy nie została zaimplementowana
        /// </summary>
        public NotImplementedSelesto(string msg)
            : base(string.IsNullOrWhiteSpace(msg) ? string.Format("Nie zaimplementowano dla platformy {0:F}. Jeśli jesteś zainteresowany tą funkcją, skontaktuj się z dostawca.example.", StorePlatform.Selesto) : string.Format("'{0}' nie zaimplementowano dla platformy {1:F}. Jeśli jesteś zainteresowany tą funkcją, skontaktuj się z dostawca.example.", msg, StorePlatform.Selesto))
        {

        }

        /// <summary>
        /// Gives the same generic text that the message-taking constructor uses for a blank
        /// message.
        /// </summary>
        public NotImplementedSelesto() : base(string.Format("Nie zaimplementowano dla platformy {0:F}. Jeśli jesteś zainteresowany tą funkcją, skontaktuj się z dostawca.example.", StorePlatform.Selesto))
        {

        }
    }
}
