/*
 * Serves a fixed number of HTTP requests on a free loopback port from one background task,
 * building each response body with the caller's function from the request URL and body; Finish
 * bounds the wait and surfaces how the task ended.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace Broker.Tests
{
    /// <summary>
    /// Answers the given number of requests on 127.0.0.1 with answer(request URL, body).
    /// </summary>
    class LocalServer
    {
        public string Url;
        public Task Done;
        HttpListener listener;

        public LocalServer(int requests, Func<Uri, string, string> answer)
        {
            // A TcpListener on port 0 gets a free port from the OS; it is stopped so that
            // HttpListener can bind the same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = $"http://127.0.0.1:{((IPEndPoint)probe.LocalEndpoint).Port}";
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            this.listener = listener;
            // Requests are handled one after another; an exception from answer ends the loop and
            // faults Done.
            Done = Task.Run(() =>
            {
                for (int i = 0; i < requests; i++)
                {
                    var ctx = listener.GetContext();
                    var body = Encoding.UTF8.GetBytes(answer(ctx.Request.Url, new StreamReader(ctx.Request.InputStream).ReadToEnd()));
                    ctx.Response.ContentLength64 = body.Length;
                    ctx.Response.OutputStream.Write(body, 0, body.Length);
                    ctx.Response.Close();
                }
            });
        }

        /// <summary>
        /// Waits up to 5 s for the requests, rethrowing what the answer function threw.
        /// </summary>
        public async Task Finish()
        {
            // If fewer requests than expected arrive, closing the listener makes the pending
            // GetContext throw, so awaiting Done ends with that error and does not hang.
            await Task.WhenAny(Done, Task.Delay(5000));
            listener.Close();
            await Done;
        }
    }
}
