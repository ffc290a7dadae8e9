using System.Collections.Generic;
using System.Threading.Tasks;
using ErpboxClient;
using Xunit;

namespace Broker.Tests.Erpbox
{
    public class ErpboxClientTests
    {
        [Fact]
        public async Task FirstTokenComesFromTheAuthCodeThenFromTheRefreshToken()
        {
            var bodies = new List<string>();
            var server = new LocalServer(2, (url, body) =>
            {
                Assert.Equal("/rest/auth/token/", url.AbsolutePath);
                bodies.Add(body);
                return $"{{\"accessToken\":\"A{bodies.Count}\",\"refreshToken\":\"R{bodies.Count}\"}}";
            });
            var context = new Context(StorePlatform.Erpbox) { api_endpoint = server.Url, auth_code = "CODE" };
            var client = new ErpboxRestClient(context);

            var first = client.RefreshToken(true);
            var second = client.RefreshToken(true);
            await server.Finish();

            Assert.Equal(new[] {
                "{\"grantType\":\"authorization_code\",\"token\":\"CODE\"}",
                "{\"grantType\":\"refresh_token\",\"token\":\"R1\"}" }, bodies);
            Assert.Equal(new[] { "A1", "R1" }, first);
            Assert.Equal(new[] { "A2", "R2" }, second);
        }
    }
}
