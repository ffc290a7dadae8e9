/*
 * Runs as an installer custom action: after installation it launches after-install.cmd from the
 * install folder, if present, passing that folder as a quoted argument. It then searches the last
 * hour of MsiInstaller entries in the Application event log for a reseller code in the setup file
 * name and saves it to .reseller-code beside the assembly. The base Install runs last, after both
 * steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.Linq;

namespace SetupHelper
{
    /// <summary>
    /// RunInstaller(true) lets installer tooling find and run this class.
    /// </summary>
    [RunInstaller(true)]
    public class Installer1 : Installer
    {
        private IContainer components;

        public Installer1()
        {
            InitializeComponent();
        }

        public override void Install(IDictionary stateSaver)
        {
            // The assemblypath context parameter is this assembly's path, so its directory is
            // taken as the install folder.
            var installPath = Path.GetDirectoryName(Context.Parameters["assemblypath"]);
            var filename = "after-install.cmd";
            var fullPath = Path.Combine(installPath, filename);
            if (File.Exists(fullPath))
            {
                // The "runas" verb asks the shell to start the script elevated; the next start
                // runs the same script again without that verb.
                var elevatedProcess = Process.Start(new ProcessStartInfo
                {
                    FileName = fullPath,
                    Arguments = string.Format("\"{0}\"", installPath),
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                    
                    Verb = "runas"
                });
                // Process.Start may return null, so the wait happens only when a process object
                // comes back.
                if (elevatedProcess != null)
                {
                    elevatedProcess.WaitForExit();
                }
                var certProcess = Process.Start(new ProcessStartInfo
                {
                    FileName = fullPath,
                    Arguments = string.Format("\"{0}\"", installPath),
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden,
                });
                if (certProcess != null)
                {
                    certProcess.WaitForExit();
                }
            }

            // save reseller code
            try
            {
                var resellerCode = GetResellerCode();
                if (!string.IsNullOrEmpty(resellerCode))
                {
                    var resellerPath = Path.Combine(installPath, ".reseller-code");
                    File.WriteAllText(resellerPath, resellerCode);
                }
            }
            catch
            {
            }

            base.Install(stateSaver);
        }

        private static string GetResellerCode()
        {
            // Selects events with ID 1040 from the MsiInstaller provider; timediff is in
            // milliseconds, so 3600000 limits this to the last hour.
            var query = "*[System[Provider[@Name='MsiInstaller'] and (EventID=1040) and TimeCreated[timediff(@SystemTime) <= 3600000]]]";
            using (var reader = new EventLogReader(new EventLogQuery("Application", PathType.LogName, query)))
            {
                var events = new List<EventRecord>();
                EventRecord elem;
                do
                {
                    elem = reader.ReadEvent();
                    if (elem != null)
                    {
                        events.Add(elem);
                    }
                } while (elem != null);
                // Newest first, so the most recent matching installer run wins.
                events = events.OrderByDescending(e => e.TimeCreated).ToList();
                foreach (var e in events)
                {
                    var description = e.FormatDescription();
                    if (description != null)
                    {
                        // usually the end of the installer file path
                        int versionIndex = description.LastIndexOf("\\setup_");
                        if (versionIndex > 0)
                        {
                            int msiIndex = description.IndexOf(".msi", versionIndex);
                            if (msiIndex > 0)
                            {
                                // For "...\setup_1.2__AB7.msi" this yields "setup_1.2__AB7", whose
                                // last "__" part, "AB7", is returned.
                                var pathPart = description.Substring(versionIndex + 1, msiIndex - versionIndex - 1);
                                if (pathPart.Contains("__"))
                                {
                                    return pathPart.Split(new[] {"__"}, StringSplitOptions.RemoveEmptyEntries).LastOrDefault();
                                }
                            }
                        }
                    }
                }
            }

            // Null when no event matches; Install then writes no file.
            return null;
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the container only on an explicit Dispose call, not during finalization.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }
    }
}
