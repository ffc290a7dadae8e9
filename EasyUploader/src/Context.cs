using System;
using System.Collections.Generic;
using System.Linq;
using MySqlConnector;
using SOLVONIX_Broker;

namespace EasyUploader
{
    /// <summary>
    /// The EasyUploader database: server EU_Server, database EU_DB, and EU_Accounts, the ids of
    /// the accounts whose orders this platform reads (separated by ',' or ';'). There is no user
    /// or password setting: the server is logged in to as the current system user without a
    /// password, like an integrated login.
    /// </summary>
    public class Context
    {
        public string server { get; set; }
        public string database { get; set; }
        public List<int> accounts { get; set; } = new List<int>();

        public Context(StorePlatform storePlatform, bool fromSettings = false)
        {
            if (storePlatform != StorePlatform.EasyUploader)
                throw new ArgumentException($"Próba użycia platformy '{storePlatform:F}' z platformą 'EasyUploader'");
            if (fromSettings)
            {
                server = Settings.GetString("EU_Server");
                database = Settings.GetString("EU_DB");
                accounts = ParseAccounts(Settings.GetString("EU_Accounts"));
            }
        }

        static List<int> ParseAccounts(string text)
        {
            return (text ?? "").Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(a => int.Parse(a.Trim())).ToList();
        }

        public string ConnectionString
        {
            get
            {
                return new MySqlConnectionStringBuilder
                {
                    Server = server,
                    Database = database,
                    UserID = Environment.UserName,
                    CharacterSet = "utf8mb4"
                }.ConnectionString;
            }
        }
    }
}
