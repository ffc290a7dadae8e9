// Stands in for the updater's update server (VelneBex, app.config UpdateServer, written default https://updates.example/):
// check.php and check-beta.php answer JSON {version, desc, downloadUrl} for the product asked, worked out from the
// update zips in its data folder, and the zips are served for download. A zip is named <Product>-<version>.zip;
// betas sit in the beta/ subfolder. check.php offers the newest non-beta zip, check-beta.php the newest of all;
// with no zip for the product both answer the version asked about.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Web.Script.Serialization;

namespace Stubs
{
    public class Updates : IStubService
    {
        // path under the data folder ("SymSync-1.2.0.0.zip", "beta/SymSync-1.3.0.0.zip") -> zip content
        readonly Dictionary<string, byte[]> zips = new Dictionary<string, byte[]>();

        public Updates(string dir)
        {
            if (Directory.Exists(dir))
                foreach (var f in Directory.GetFiles(dir, "*.zip", SearchOption.AllDirectories))
                    zips[f.Substring(dir.Length).TrimStart('/', '\\').Replace('\\', '/')] = File.ReadAllBytes(f);
        }

        public void Serve(HttpListenerContext context, string path)
        {
            byte[] zip;
            if (zips.TryGetValue(path, out zip))
            {
                StubHost.Reply(context, "application/zip", zip);
                return;
            }
            if (path != "check.php" && path != "check-beta.php")
            {
                context.Response.StatusCode = 404;
                return;
            }
            var query = context.Request.QueryString;
            var newest = zips.Keys
                .Where(k => path == "check-beta.php" || !k.StartsWith("beta/"))
                .Select(k => new { path = k, name = Path.GetFileNameWithoutExtension(k).Split(new[] { '-' }, 2) })
                .Where(z => z.name.Length == 2 && String.Equals(z.name[0], query["product"], StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(z => new Version(z.name[1]))
                .FirstOrDefault();
            var details = newest == null
                ? new { version = query["currentVersion"], desc = "", downloadUrl = (string)null }
                : new { version = newest.name[1], desc = Describe(zips[newest.path]), downloadUrl = new Uri(context.Request.Url, newest.path).ToString() };
            StubHost.Reply(context, "application/json", Encoding.UTF8.GetBytes(new JavaScriptSerializer().Serialize(details)));
        }

        static string Describe(byte[] zip)
        {
            using (var archive = new ZipArchive(new MemoryStream(zip)))
                return "Pliki: " + String.Join(", ", archive.Entries.Select(e => e.FullName));
        }
    }
}
