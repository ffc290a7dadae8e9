/*
 * Checks that Install on Installer1 runs the after-install script found beside the assembly path
 * twice, each time passing that folder as its argument. The test writes a script under that name
 * into a fresh temporary folder, points the install context at it, and reads back one line per
 * run.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using SetupHelper;
using Xunit;

namespace Broker.Tests.SetupHelper
{
    public class InstallerTests
    {
        [Fact]
        public void Install_RunsAfterInstallScriptTwiceOnInstallFolder()
        {
            var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                // The shipped script is a cmd file; here a shell script of that name records each run's argument.
                var script = Path.Combine(dir, "after-install.cmd");
                File.WriteAllText(script, "#!/bin/sh\necho \"$1\" >> \"$1/runs.txt\"\n");
                Process.Start("chmod", "+x \"" + script + "\"").WaitForExit();

                var installer = new Installer1 { Context = new InstallContext() };
                // Only the folder of this path is used, since the dll itself is never created.
                installer.Context.Parameters["assemblypath"] = Path.Combine(dir, "SetupHelper.dll");
                installer.Install(new Hashtable());

                Assert.Equal(new[] { dir, dir }, File.ReadAllLines(Path.Combine(dir, "runs.txt")));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
