using System;
using System.IO;
using SOLVONIX_Broker;

// Settings is one static store that connector contexts read: tests run one at a time, so none reads
// another test's settings file.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace Broker.Tests.BrokerTypes
{
    /// <summary>Points Settings at a file of the test's own for the test's lifetime.</summary>
    sealed class SettingsFile : IDisposable
    {
        readonly string previous = Settings.FilePath;

        public SettingsFile(string json = null)
        {
            Settings.FilePath = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
            if (json != null)
                File.WriteAllText(Settings.FilePath, json);
        }

        public void Dispose()
        {
            File.Delete(Settings.FilePath);
            Settings.FilePath = previous;
        }
    }
}
