// Stand-in host for the remote services the product calls, which can't be reached from a test or a local run:
// one HttpListener on 127.0.0.1, each service under its own path prefix, its data kept in memory.
// Tests start it in-process (new StubHost(0, dir)); by hand: mono Stubs.exe --port N --data DIR
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs
{
    public interface IStubService
    {
        // path: the request path after the service prefix, e.g. "check.php" for /updates/check.php
        void Serve(HttpListenerContext context, string path);
    }

    public class StubHost : IDisposable
    {
        // One line per service: path prefix -> the service, made from its data folder DIR/<prefix>.
        static readonly Dictionary<string, Func<string, IStubService>> Services = new Dictionary<string, Func<string, IStubService>>
        {
            { "updates", dir => new Updates(dir) },
            { "relay", dir => new Relay(dir) },
            { "iai", dir => new IAI(dir) },
            { "baselinker", dir => new Baselinker(dir) },
            { "erpbox", dir => new Erpbox(dir) },
            { "codarius", dir => new Codarius(dir) },
            { "ebay", dir => new Ebay(dir) },
            { "allegro", dir => new Allegro(dir) },
            { "skyshop", dir => new Skyshop(dir) },
            { "shoplo", dir => new Shoplo(dir) },
            { "sellasist", dir => new Sellasist(dir) },
            { "telvatro", dir => new Telvatro(dir) },
            { "shoper", dir => new Shoper(dir) },
            { "shopify", dir => new Shopify(dir) },
            { "valrilix", dir => new Valrilix(dir) },
        };

        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, IStubService> services = new Dictionary<string, IStubService>();
        public int Port { get; private set; }

        public StubHost(int port, string dataDir)
        {
            Port = port != 0 ? port : FreePort();
            foreach (var s in Services)
                services[s.Key] = s.Value(Path.Combine(dataDir, s.Key));
            listener.Prefixes.Add(Url(""));
            listener.Start();
            new Thread(Listen) { IsBackground = true }.Start();
        }

        public string Url(string service)
        {
            return String.Format("http://127.0.0.1:{0}/{1}", Port, service == "" ? "" : service + "/");
        }

        public static void Reply(HttpListenerContext context, string contentType, byte[] body)
        {
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
        }

        void Listen()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        void Serve(HttpListenerContext context)
        {
            var parts = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/').Split(new[] { '/' }, 2);
            IStubService service;
            try
            {
                if (services.TryGetValue(parts[0], out service))
                    service.Serve(context, parts.Length > 1 ? parts[1] : "");
                else
                    context.Response.StatusCode = 404;
            }
            catch (Exception ex)
            {
                context.Response.StatusCode = 500;
                Reply(context, "text/plain", Encoding.UTF8.GetBytes(ex.ToString()));
            }
            context.Response.Close();
        }

        static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Dispose()
        {
            listener.Close();
        }

        public static void Main(string[] args)
        {
            int port = 8080;
            string data = ".";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                if (args[i] == "--data") data = args[i + 1];
            }
            using (var host = new StubHost(port, data))
            {
                Console.WriteLine("Stubs on {0} serving /{1}/ from {2}", host.Url(""), String.Join("/, /", Services.Keys), Path.GetFullPath(data));
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
