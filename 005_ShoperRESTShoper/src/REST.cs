/*
 * Sends requests to the Shoper REST API over HttpWebRequest; every public command funnels into
 * Send. Send first waits out the spacing kept in last_request, then adds the Bearer header when
 * authorize is true. It writes the body as UTF-8 and returns the reply text. The token is shared
 * state, so SetAccessToken has to run after the login post and before any authorized call.
 * Serialize and Unserialize are static JSON helpers for request bodies and replies.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace ShoperREST.Shoper
{
    /// <summary>
    /// HTTP transport of the Shoper REST API: JSON bodies, a Bearer token after login and a fixed
    /// minimum spacing of request_rate_msec between requests. A non-2xx reply throws ShoperException.
    /// </summary>
    public class REST
    {
        /// <summary>
        /// Carries the HTTP status and reply text in its message, with the original WebException as
        /// inner exception.
        /// </summary>
        public class ShoperException : Exception
        {
            public ShoperException(string message, Exception inner) : base(message, inner)
            {
            }
        }

        readonly int request_rate_msec;
        string access_token;
        /// <summary>
        /// Starting at MinValue makes the elapsed time huge, so the first request never waits.
        /// </summary>
        DateTime last_request = DateTime.MinValue;

        public REST(int request_rate_msec)
        {
            this.request_rate_msec = request_rate_msec;
        }

        public void SetAccessToken(string access_token)
        {
            this.access_token = access_token;
        }

        public string GetCommand(string url, Dictionary<string, string> query)
        {
            return Send("GET", url + Query(query), null, null, true);
        }

        /// <summary>
        /// With parameters the request is a form post (the login); otherwise body is sent as JSON.
        /// authorize = false sends no token.
        /// </summary>
        public string PostCommand(string url, Dictionary<string, string> parameters, string body, bool authorize = true)
        {
            if (parameters != null)
            {
                // Query output without its leading '?' becomes the form body, e.g. {"a":"x y"} is
                // sent as "a=x%20y".
                return Send("POST", url, Query(parameters).TrimStart('?'), "application/x-www-form-urlencoded", authorize);
            }
            return Send("POST", url, body, "application/json", authorize);
        }

        public string PutCommand(string url, Dictionary<string, string> parameters, string body)
        {
            // Unlike POST, PUT puts the parameters into the URL and sends the body as JSON.
            return Send("PUT", url + Query(parameters), body, "application/json", true);
        }

        public string DeleteCommand(string url)
        {
            return Send("DELETE", url, null, null, true);
        }

        /// <summary>
        /// Sleeps until request_rate_msec has passed since the previous request.
        /// </summary>
        public void DelayIfNeeded()
        {
            // Example: with 500 ms spacing and the last request 200 ms ago, it sleeps 300 ms.
            // After 600 ms the wait is negative and there is no sleep.
            double wait = request_rate_msec - (DateTime.Now - last_request).TotalMilliseconds;
            if (wait > 0)
            {
                System.Threading.Thread.Sleep((int)wait);
            }
            // Stamped after the sleep, so the spacing is measured between request starts, not
            // ends.
            last_request = DateTime.Now;
        }

        public static string Serialize(object o)
        {
            // Null properties are left out of the JSON entirely rather than sent as null.
            return JsonConvert.SerializeObject(o, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
        }

        public static T Unserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        static string Query(Dictionary<string, string> parameters)
        {
            // A null or empty dictionary returns "", leaving the URL unchanged.
            if (parameters == null || !parameters.Any())
            {
                return "";
            }
            // A null value becomes an empty one, e.g. {"limit":"50","page":null} gives
            // "?limit=50&page=".
            return "?" + string.Join("&", parameters.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? "")));
        }

        string Send(string method, string url, string body, string content_type, bool authorize)
        {
            DelayIfNeeded();

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = method;
            if (authorize)
            {
                request.Headers[HttpRequestHeader.Authorization] = "Bearer " + access_token;
            }
            if (body != null)
            {
                byte[] data = Encoding.UTF8.GetBytes(body);
                // Every shown caller that passes a body also passes a content type, so the header
                // is never built from a null type.
                request.ContentType = content_type + "; charset=utf-8";
                // The body has to be written before GetResponse, which sends the request.
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
            }

            try
            {
                using (WebResponse response = request.GetResponse())
                {
                    return Read(response);
                }
            }
            catch (WebException e) when (e.Response is HttpWebResponse response)
            {
                throw new ShoperException($"Błąd komunikacji ze sklepem ({(int)response.StatusCode} {response.StatusCode}): {Read(response)}", e);
            }
        }

        static string Read(WebResponse response)
        {
            // Decodes as UTF-8 whatever charset the reply declares.
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
