/*
 * Turns a Unix timestamp in seconds into local time through an extension method on long.
 */
using System;

namespace Broker
{
    static class DateTimeExtensions
    {
        public static DateTime FromUnixTimestamp(this long ts)
        {
            DateTime t = new DateTime(1970, 01, 01, 0, 0, 0,0);
            // The epoch value has Kind Unspecified, which ToLocalTime treats as UTC before
            // shifting it to the machine's time zone.
            return t.AddSeconds(ts).ToLocalTime();
        }
    }
}
