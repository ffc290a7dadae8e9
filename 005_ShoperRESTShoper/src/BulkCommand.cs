using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Threading;

namespace ShoperREST.Shoper
{
    /// <summary>
    /// One sub-request of the bulk endpoint: {id, path, method, body}. The id is unique in the
    /// process and comes back on the matching bulk result item; local_id is the caller's own
    /// bookkeeping (0 = not set) and is not sent.
    /// </summary>
    public class BulkCommand
    {
        public enum Method { PUT, POST, DELETE }

        static long last_id = 0;

        public BulkCommand(Method method, string path, object body)
        {
            id = "cmd" + Interlocked.Increment(ref last_id);
            this.method = method;
            this.path = "/webapi/rest/" + path.Trim('/');
            this.body = body;
        }

        public string id { get; private set; }
        public string path { get; private set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public Method method { get; private set; }
        public object body { get; private set; }
        [JsonIgnore]
        public long local_id { get; set; }
    }
}
