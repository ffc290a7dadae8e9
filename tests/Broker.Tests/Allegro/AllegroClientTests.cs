/*
 * Two xUnit tests run AllegroRESTClient against a LocalServer. The server answers a set number of
 * requests with the handler's JSON, and each test awaits server.Finish before asserting. One test
 * checks that a token refresh in token-file mode sends the refresh token kept in the file and
 * takes up the tokens from the reply. The other checks how a limit of 150 is split into pages, and
 * which of the requested statuses reach the query string.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AllegroClient;
using Xunit;

namespace Broker.Tests.Allegro
{
    public class AllegroClientTests
    {
        [Fact]
        public async Task RefreshInTokenFileModeSendsTheRefreshTokenReadFromTheFile()
        {
            var file = Path.GetTempFileName();
            // The file holds the access token on its first line and the refresh token on its
            // second, so R1 is the value the refresh has to send.
            File.WriteAllText(file, "A1\r\nR1");
            var server = new LocalServer(1, (url, body) =>
            {
                Assert.Equal("/auth/oauth/token?grant_type=refresh_token&refresh_token=R1", url.PathAndQuery);
                return "{\"access_token\":\"A2\",\"refresh_token\":\"R2\",\"token_type\":\"bearer\"}";
            });
            // useTokenFile makes the client take its tokens from tokenFile instead of the context,
            // and api_url points it at the local server.
            var context = new Context(StorePlatform.Allegro) { useTokenFile = true, tokenFile = file, api_url = server.Url };

            var client = new AllegroRESTClient(context);
            client.RefreshToken();
            await server.Finish();
            File.Delete(file);

            Assert.Equal("A2", client.token);
            Assert.Equal("R2", client.refresh_token);
        }

        [Fact]
        public async Task OrderListPagesUpToTheLimitAndFiltersKnownStatuses()
        {
            var queries = new List<string>();
            var server = new LocalServer(2, (url, body) =>
            {
                queries.Add(Uri.UnescapeDataString(url.Query));
                // The first request gets forms f0 to f99 and the second gets f100 to f149, while
                // totalCount claims 500, so only the client's own limit can stop it after 150.
                var offset = queries.Count == 1 ? 0 : 100;
                var forms = Enumerable.Range(offset, queries.Count == 1 ? 100 : 50)
                    .Select(i => $"{{\"id\":\"f{i}\",\"lineItems\":[{{\"boughtAt\":\"2024-05-01T10:00:00.000Z\"}}]}}");
                return $"{{\"checkoutForms\":[{string.Join(",", forms)}],\"totalCount\":500}}";
            });
            var context = new Context(StorePlatform.Allegro) { access_token = "A", api_url = server.Url };

            var forms_read = new AllegroRESTClient(context).GetOrdersList(new List<string> { "(nowe)", "SENT", "NEW" }, 150).ToList();
            await server.Finish();

            // The limit of 150 becomes a full page of 100 at offset 0 and then a page of only the
            // remaining 50 at offset 100. "(nowe)" never appears as a fulfillment.status, and
            // status=READY_FOR_PROCESSING is sent with every page.
            Assert.Equal(new[] {
                "?limit=100&offset=0&status=READY_FOR_PROCESSING&fulfillment.status=SENT&fulfillment.status=NEW",
                "?limit=50&offset=100&status=READY_FOR_PROCESSING&fulfillment.status=SENT&fulfillment.status=NEW" }, queries);
            Assert.Equal(150, forms_read.Count);
            // boughtAt ends in Z, and the listed date must keep UTC as its Kind rather than be
            // turned into local time.
            Assert.Equal(DateTimeKind.Utc, forms_read[0].lastOrderDate.Kind);
        }
    }
}
