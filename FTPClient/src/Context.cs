/*
 * Holds the FTP connection values for the CSV-file platform. The constructor rejects any other
 * platform first, then sets port 21. When fromSettings is true, it reads host, user and password
 * from Settings and keeps port 21 unless a positive port is stored.
 */
using System;
using SOLVONIX_Broker;

namespace FTPClient
{
    /// <summary>
    /// FTP server of the CSV files: host, port (21 when unset), user and password.
    /// </summary>
    public class Context
    {
        public string host { get; set; }
        public int port { get; set; }
        public string user { get; set; }
        public string password { get; set; }

        public Context(StorePlatform storePlatform, bool fromSettings = false)
        {
            if (storePlatform != StorePlatform.PlikCsv)
                throw new ArgumentException($"Próba użycia platformy '{storePlatform:F}' z platformą 'PlikCsv'");
            port = 21;
            if (fromSettings)
            {
                host = Settings.GetString("FtpHost");
                // A stored port of 0 or below keeps the default 21, while a stored 2121 would
                // replace it.
                if (Settings.GetInt("FtpPort") > 0)
                    port = Settings.GetInt("FtpPort");
                user = Settings.GetString("FtpUser");
                password = Settings.GetString("FtpPassword");
            }
        }
    }
}
