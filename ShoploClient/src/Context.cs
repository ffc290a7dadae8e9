/*
 * Holds the Shoplo API address and the four OAuth credentials that the REST client signs with. The
 * constructor accepts only the Shoplo platform and starts from the default address. Only with
 * fromSettings does it fill the credentials and address from stored settings, and an empty stored
 * address keeps the default. Without fromSettings the credentials stay null until the caller sets
 * them.
 */
using SOLVONIX_Broker;
using System;

namespace ShoploClient
{
    /// <summary>
    /// Connection to the Shoplo API: OAuth 1.0a with the application's consumer key/secret and
    /// the shop's access token/secret.
    /// </summary>
    public class Context
    {
        public const string default_api_url = "https://api.shoplo.com";

        public string api_url { get; set; }
        public string consumer_key { get; set; }
        public string consumer_secret { get; set; }
        public string oauth_token { get; set; }
        public string oauth_token_secret { get; set; }
        public StorePlatform storePlatform { get; set; }

        public Context(StorePlatform storePlatform, bool fromSettings = false)
        {
            // Any other platform throws, and the message names both enum values by their names.
            if (storePlatform != StorePlatform.Shoplo)
                throw new ArgumentException(String.Format("Próba użycia platformy '{0:F}' z platformą '{1:F}'", storePlatform, StorePlatform.Shoplo));
            this.storePlatform = storePlatform;
            api_url = default_api_url;
            if (fromSettings)
            {
                oauth_token = Settings.GetString("ShoploOauthToken");
                oauth_token_secret = Settings.GetString("ShoploOauthTokenSecret");
                consumer_key = Settings.GetString("ShoploConsumerKey");
                consumer_secret = Settings.GetString("ShoploConsumerSecret");
                if (!String.IsNullOrEmpty(Settings.GetString("ShoploApiUrl")))
                    api_url = Settings.GetString("ShoploApiUrl");
            }
        }
    }
}
