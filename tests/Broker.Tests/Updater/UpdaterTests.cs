/*
 * Tests the updater in VelneBex: version checks against a served update folder, installing an
 * update archive into a product folder, building a backup, and the backup dialog. Serve writes a
 * zip with a single entry under updates in a temporary folder and starts a StubHost over it. Each
 * test then wraps a ProductDomain around that URL and runs the code under test through Run, which
 * returns the delegate's result and can pass it an argument. Dispose stops the host if one was
 * started and removes the folder.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using SOLVONIX;
using Stubs;
using Xunit;

namespace Broker.Tests.Updater
{
    public class UpdaterTests : IDisposable
    {
        readonly string data = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Only Serve sets this, so tests that never serve an update leave it null; Dispose checks
        /// for that.
        /// </summary>
        StubHost host;

        // Puts an update zip holding one entry into the stand-in's data folder and starts the stand-in.
        string Serve(string zip, string entry = "lib/new.txt")
        {
            var path = Path.Combine(data, "updates", zip);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var archive = ZipFile.Open(path, ZipArchiveMode.Create))
            using (var writer = new StreamWriter(archive.CreateEntry(entry).Open()))
                writer.Write(zip);
            host = new StubHost(0, data);
            return host.Url("updates");
        }

        public void Dispose()
        {
            host?.Dispose();
            if (Directory.Exists(data)) Directory.Delete(data, true);
        }

        [Theory]
        [InlineData("SymSync-1.2.0.0.zip", true)]
        [InlineData("OpSync-1.2.0.0.zip", false)]
        public void Check_FindsNewerVersionOrNone(string zip, bool newer)
        {
            using (var product = new ProductDomain(Serve(zip)))
            {
                Assert.Equal(newer, product.Run(_ => { UpdateDetails beta; return SOLVONIX.VelneBex.CheckForUpdates(out beta).IsNewVersion; }));
            }
        }

        [Theory]
        [InlineData("beta/SymSync-1.3.0.0.zip", true)]
        [InlineData("SymSync-1.3.0.0.zip", false)]
        public void Check_OffersBetaOnlyFromBetaFolder(string zip, bool offered)
        {
            using (var product = new ProductDomain(Serve(zip)))
            {
                // Only an archive in the beta subfolder is expected to come back through the beta
                // out parameter.
                Assert.Equal(offered, product.Run(_ => { UpdateDetails beta; SOLVONIX.VelneBex.CheckForUpdates(out beta); return beta != null; }));
            }
        }

        [Theory]
        [InlineData("lib/new.txt", true)]
        [InlineData("../outside.txt", false)]
        public void Install_ExtractsOverProductFolderOnlyInside(string entry, bool inside)
        {
            // The download URL is the update folder's URL plus the archive name; Serve has already
            // set host by this point.
            var url = Serve("SymSync-1.2.0.0.zip", entry) + "SymSync-1.2.0.0.zip";
            using (var product = new ProductDomain(host.Url("updates")))
            {
                // Errors from GetUpdate are returned as message text so the assertion can tell a
                // rejection from a success.
                var error = product.Run(u =>
                {
                    try { SOLVONIX.VelneBex.GetUpdate(new UpdateDetails { downloadUrl = u }); return null; }
                    catch (Exception ex) { return ex.Message; }
                }, url);
                // An entry path that climbs out with ../ must be refused with the archive-path
                // error, and no file may appear at the resolved path.
                Assert.True(inside ? error == null : ((string)error).Contains("Nieprawidłowa ścieżka pliku w archiwum"), (string)error);
                Assert.Equal(inside, File.Exists(Path.Combine(product.Dir, entry)));
                // the permission script cannot start under Mono and stays behind: users may read and run, not change
                if (inside) Assert.DoesNotContain(":(OI)(CI)F", File.ReadAllText(Path.Combine(product.Dir, "after-install.cmd")));
            }
        }

        [Fact]
        public void Backup_LeavesOutLogsAndEarlierBackups()
        {
            using (var product = new ProductDomain())
            {
                // One regular file, a log, a file in log-archive and an earlier backup; only the
                // first is expected in the new backup.
                foreach (var file in new[] { "data/a.txt", "sync.log.txt", "log-archive/old.txt", "SolvonixUpdateBackup/SolvonixUpdateBackup-old.zip" })
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(product.Dir, file)));
                    File.WriteAllText(Path.Combine(product.Dir, file), file);
                }
                // CreateBackup returns the path of the zip it wrote.
                var zip = (string)product.Run(_ => SOLVONIX.VelneBex.CreateBackup());
                using (var archive = ZipFile.OpenRead(zip))
                    Assert.Equal(new[] { "SymSync.exe", "data/a.txt" }, archive.Entries.Select(e => e.FullName).OrderBy(n => n, StringComparer.Ordinal));
            }
        }

        [Fact]
        public void BackupDialog_ShowsLastBackupDate()
        {
            using (var product = new ProductDomain())
            {
                // An existing backup file gives the dialog a last-backup date to show.
                Directory.CreateDirectory(Path.Combine(product.Dir, "SolvonixUpdateBackup"));
                File.WriteAllText(Path.Combine(product.Dir, "SolvonixUpdateBackup", "SolvonixUpdateBackup-old.zip"), "");
                var text = (string)product.Run(_ =>
                {
                    using (var form = new global::VelneBex.BackupManagerForm())
                    {
                        // The form is shown and disposed inside the product domain, and label1 is
                        // looked up by control name.
                        form.Show();
                        return form.Controls["label1"].Text;
                    }
                });
                Assert.StartsWith("Data ostatniej kopii zapasowej: ", text);
            }
        }
    }
}
