using Broker.Config;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Text;

namespace Broker.BrokerCommands
{
    /// <summary>
    /// One call to the relay. Execute posts the command's name and its fields, as they are at that
    /// moment, to the context's BrokerUrl as JSON, with the secret and the platform:
    /// {"command": "GetOrderListCommand", "platform": "SOLVONIX", "secret": "...", "data": {fields}}.
    /// The relay answers with the result as JSON, which GetResults reads; a relay error (any status
    /// other than 2xx) throws with the relay's answer.
    /// </summary>
    public abstract class Command
    {
        [JsonIgnore]
        public Context context;

        string reply;

        public void Execute()
        {
            var request = new JObject
            {
                ["command"] = GetType().Name,
                ["platform"] = context.storePlatform.ToString("F"),
                ["secret"] = context.BrokerSecret,
                ["data"] = JObject.FromObject(this),
            };
            using (var web = new WebClient { Encoding = Encoding.UTF8 })
            {
                web.Headers[HttpRequestHeader.ContentType] = "application/json; charset=utf-8";
                try
                {
                    reply = web.UploadString(context.BrokerUrl, request.ToString(Formatting.None));
                }
                catch (WebException ex) when (ex.Response is HttpWebResponse response)
                {
                    using (var reader = new StreamReader(response.GetResponseStream()))
                        throw new Exception(String.Format("Relay {0}: {1} {2}", GetType().Name, (int)response.StatusCode, reader.ReadToEnd()), ex);
                }
            }
        }

        public T GetResults<T>()
        {
            return JsonConvert.DeserializeObject<T>(reply);
        }
    }
}
