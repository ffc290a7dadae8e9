/*
 * Holds the values that CodariusClient reads: the service URL for its RestClient, and the username
 * and password for the token request.
 */
using SOLVONIX_Broker;
using System;

namespace Codarius
{
    /// <summary>
    /// Connection settings for the Codarius shop: its address and the API user's login.
    /// </summary>
    public class Context
    {
        public StorePlatform storePlatform { get; set; }
        public string service_url { get; set; }
        public string username { get; set; }
        public string password { get; set; }

        public Context(StorePlatform storePlatform, bool fromSettings = false)
        {
            // Any other platform is rejected before any member is set.
            if (storePlatform != StorePlatform.Codarius)
                throw new ArgumentException($"Próba użycia platformy '{storePlatform:F}' z platformą 'Codarius'");

            this.storePlatform = storePlatform;
            // With fromSettings false the three values stay null until the caller sets them; with
            // true, a missing settings key also leaves its value null.
            if (fromSettings)
            {
                service_url = Settings.GetString("Codarius_ServiceUrl");
                username = Settings.GetString("Codarius_Username");
                password = Settings.GetString("Codarius_Password");
            }
        }
    }
}
