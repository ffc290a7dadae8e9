/*
 * Turns a parameter dictionary into a query string: keys go in unescaped, values are
 * percent-escaped, null becomes empty, and a string[] repeats its key per element, so ids
 * ["1","2"] gives ids=1&ids=2.
 */
using System.Collections.Generic;
using System.Text;

namespace AllegroClient
{
    static class DictionaryExtensions
    {
        public static string ToQueryString(this Dictionary<string, object> parameters)
        {
            System.Text.StringBuilder _string = new StringBuilder();
            foreach (var p in parameters)
            {
                if (p.Value is string[])
                {
                    foreach (var i in p.Value as string[])
                    {
                        _string.Append($"{p.Key}={System.Uri.EscapeDataString(i)}&");
                    }
                }
                else
                {
                    _string.Append($"{p.Key}={System.Uri.EscapeDataString(p.Value?.ToString() ?? "")}&");
                }
            }
            return _string.ToString().TrimEnd('&');
        }
    }
}
