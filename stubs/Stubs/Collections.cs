// The in-memory collections that the REST stand-ins share: each collection is the JSON array in
// DIR/<service>/<name>.json (an empty list when the file is missing), read at start and changed only in memory.
// A service maps its API's paths onto List / Get / Insert / Update and adds its own auth and answer shapes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs
{
    public class Collections
    {
        readonly string dir;
        readonly Dictionary<string, List<JObject>> sets = new Dictionary<string, List<JObject>>();

        public Collections(string dir)
        {
            this.dir = dir;
        }

        // The items of a collection, loaded from its file at the first use.
        public List<JObject> this[string name]
        {
            get
            {
                lock (sets)
                {
                    List<JObject> items;
                    if (!sets.TryGetValue(name, out items))
                    {
                        var file = Path.Combine(dir, name + ".json");
                        items = File.Exists(file) ? JArray.Parse(File.ReadAllText(file)).Cast<JObject>().ToList() : new List<JObject>();
                        sets[name] = items;
                    }
                    return items;
                }
            }
        }

        // The items whose fields (JSON paths, e.g. "status.id") equal the filters' values, compared as text; a null value
        // filters nothing. Then offset and limit (0: no limit).
        public List<JObject> List(string name, IDictionary<string, string> filters = null, int offset = 0, int limit = 0)
        {
            lock (sets)
            {
                var items = this[name].Where(i => filters == null || filters.All(f => f.Value == null || Text(i.SelectToken(f.Key)) == f.Value)).Skip(offset);
                return (limit > 0 ? items.Take(limit) : items).ToList();
            }
        }

        // The item whose id field holds id, or null.
        public JObject Get(string name, object id, string idField = "id")
        {
            lock (sets)
                return this[name].FirstOrDefault(i => Text(i[idField]) == Text(JToken.FromObject(id)));
        }

        // Adds a copy of item with the next free number as its id and returns the copy.
        public JObject Insert(string name, JObject item, string idField = "id")
        {
            lock (sets)
            {
                var items = this[name];
                var added = (JObject)item.DeepClone();
                added[idField] = items.Select(i => (long?)i[idField] ?? 0).DefaultIfEmpty().Max() + 1;
                items.Add(added);
                return added;
            }
        }

        // Sets the given fields on the item whose id field holds id; returns the item, or null when there is none.
        public JObject Update(string name, object id, JObject fields, string idField = "id")
        {
            lock (sets)
            {
                var item = Get(name, id, idField);
                if (item != null)
                    item.Merge(fields, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
                return item;
            }
        }

        // A field's value as text (null for a missing or null field; other than strings as compact JSON).
        public static string Text(JToken token)
        {
            return token == null || token.Type == JTokenType.Null ? null : token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
        }

        // The request's body as text.
        public static string Body(HttpListenerContext context)
        {
            using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                return reader.ReadToEnd();
        }

        // The fields of a form-encoded text (a body, or a query without its '?'), in their order.
        public static List<KeyValuePair<string, string>> Form(string text)
        {
            return text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries).Select(f => f.Split(new[] { '=' }, 2))
                .Select(f => new KeyValuePair<string, string>(WebUtility.UrlDecode(f[0]), f.Length > 1 ? WebUtility.UrlDecode(f[1]) : "")).ToList();
        }

        // Answers value as JSON with the given status.
        public static void Json(HttpListenerContext context, object value, int status = 200)
        {
            context.Response.StatusCode = status;
            StubHost.Reply(context, "application/json", Encoding.UTF8.GetBytes(value is JToken ? ((JToken)value).ToString(Formatting.None) : JsonConvert.SerializeObject(value)));
        }
    }
}
