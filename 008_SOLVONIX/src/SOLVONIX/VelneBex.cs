/*
 * Finds which product sits next to the running executable and asks an update server whether a
 * newer version exists. It can also zip the product folder as a backup and install an update
 * archive into that folder. Every public entry point calls IdentifyProduct first, so each one
 * fails unless one of the known product executables is in the entry assembly's folder. GetUpdate
 * downloads first. It then stops the listed processes and services, checks that every target file
 * can be opened, and extracts the archive. After that it grants read access, and in its finally
 * block it restarts only what it actually stopped. Progress text goes out through a static event,
 * so every caller shares one set of handlers.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.ServiceProcess;
using System.Web.Script.Serialization;


namespace SOLVONIX
{
    public class VelneBex
    {
        // UpdateServer in the app.config points both URLs at another server; the written host is the default.
        private static string updateServer = ConfigurationManager.AppSettings["UpdateServer"] ?? "https://updates.example/";
        /// <summary>
        /// The three placeholders are product name, installed version and executable timestamp, in
        /// that order; CheckForUpdates escapes each value before formatting.
        /// </summary>
        private static string updateUrl = updateServer + "check.php?product={0}&currentVersion={1}&ts={2}";
        private static string updateUrl_beta = updateServer + "check-beta.php?product={0}&currentVersion={1}&ts={2}";
        /// <summary>
        /// Used both as the backup folder name under the product folder and as the prefix of each
        /// backup zip name.
        /// </summary>
        private static string SolvonixUpdateBackup = "SolvonixUpdateBackup";

        /// <summary>
        /// Raised with a null sender; a handler runs on whatever thread called the updater method,
        /// which may be a background worker.
        /// </summary>
        public static event EventHandler<String> OnUpdateProgress;

        /// <summary>
        /// Builds the query URL from the identified product and returns the server's answer. The
        /// beta endpoint is used only when the installed executable is itself marked as beta.
        /// </summary>
        public static UpdateDetails CheckForUpdates()
        {
            SolvonixProduct product = null;

            try
            {
                product = IdentifyProduct();
            }
            catch (Exception ex)
            {
                // The identification error is wrapped so the message says which step failed, and
                // the original is kept as the inner exception.
                throw new Exception("Nie udało się zidentyfikować produktu: " + ex.Message, ex);
            }

            string url = (product.is_beta ? updateUrl_beta : updateUrl);

            // The name uses the enum's general format, and the timestamp becomes an empty string
            // when absent. Escaping turns the space in the timestamp into %20 and its colons into
            // %3A.
            var url_args = new string[] {
                Uri.EscapeDataString(product.name.ToString("G")),
                Uri.EscapeDataString(product.current_version.ToString()),
                Uri.EscapeDataString(product.ts?.ToString("yyyy-MM-dd HH:mm:ss")??"")
            };
            url =  String.Format(url, url_args);
            return GetUpdateDetailsForProduct(product, url);
        }

        /// <summary>
        /// Downloads the JSON answer and deserializes it into UpdateDetails, then sets IsNewVersion
        /// by comparing versions. Every failure, including a null result or an unparsable version,
        /// leaves this method wrapped once more by the outer catch.
        /// </summary>
        private static UpdateDetails GetUpdateDetailsForProduct(SolvonixProduct product, string url)
        {
            // This setting is process-wide, so it also applies to later downloads such as
            // DownloadFile.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            try
            {
                using (var client = new WebClient())
                {
                    var new_ver_txt = client.DownloadString(url);
                    var serializer = new JavaScriptSerializer();
                    // Deserialize returns null for a body like "null"; that case is turned into an
                    // explicit error just below.
                    var updateDetails = (UpdateDetails)serializer.Deserialize(new_ver_txt, typeof(UpdateDetails));

                    if (updateDetails == null)
                    {
                        throw new Exception("Nie udało się zdeserializować odpowiedzi serwera");
                    }

                    try 
                    {
                        var cc = product.current_version.CompareTo(new Version(updateDetails.version));
                        updateDetails.IsNewVersion = (cc < 0);

                        return updateDetails;
                    }
                    catch (Exception ex)
                    {
                        throw new Exception("Wystąpił błąd podczas procesowania informacji o aktualizacji: '" + ex.Message + "'", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                // A TLS handshake failure reaches here as an exception whose inner exception is an
                // AuthenticationException. That case gets a message carrying both texts but is
                // thrown without an inner exception.
                if (ex.InnerException != null && ex.InnerException.GetType() == typeof(System.Security.Authentication.AuthenticationException))
                {
                    throw new Exception("Nie można ustanowić bezpiecznego połączenia z serwerem aktualizacji: '" + ex.Message + "'\r\n'" + ex.InnerException.Message + "'");
                }
                throw new Exception("Wystąpił problem podczas pobierania informacji o aktualizacji: '" + ex.Message + "'", ex);
            }
        }

        /// <summary>
        /// Returns the answer for the installed channel. For a stable install, it also queries the
        /// beta endpoint and reports that answer through the out parameter.
        /// </summary>
        public static UpdateDetails CheckForUpdates(out UpdateDetails available_beta_version)
        {
            available_beta_version = null;

            SolvonixProduct product = null;

            try
            {
                product = IdentifyProduct();
            }
            catch (Exception ex)
            {
                throw new Exception("Nie udało się zidentyfikować produktu: " + ex.Message, ex);
            }

            var updateDetails = new UpdateDetails();

            // najpierw pobieramy info o aktualnej wersji
            string url = String.Format((product.is_beta ? updateUrl_beta : updateUrl),
                Uri.EscapeDataString(product.name.ToString("G")),
                Uri.EscapeDataString(product.current_version.ToString()),
                Uri.EscapeDataString(product.ts?.ToString("yyyy-MM-dd HH:mm:ss")??""));
            updateDetails = GetUpdateDetailsForProduct(product, url);


            // sprawdzamy czy jest nowsza wersja beta i pobieramy info o niej
            if (!product.is_beta)
            {
                // The beta endpoint is queried with the same product, version and timestamp values
                // as the main query.
                url = String.Format(updateUrl_beta,
                    Uri.EscapeDataString(product.name.ToString("G")),
                    Uri.EscapeDataString(product.current_version.ToString()),
                    Uri.EscapeDataString(product.ts?.ToString("yyyy-MM-dd HH:mm:ss")??""));


                // Any failure of the beta query is swallowed. The out parameter then stays null
                // because the assignment never completed, and the stable answer is still returned.
                try
                {
                    available_beta_version = GetUpdateDetailsForProduct(product, url);

                    if( (available_beta_version != null) && (available_beta_version.downloadUrl != null))
                    {
                        // The beta answer is kept only when its download URL contains a /beta/
                        // segment; an answer with a null URL is kept as received.
                        if (!available_beta_version.downloadUrl.Contains("/beta/"))
                        {
                            available_beta_version = null;
                        }
                    }
                }
                catch { }
            }


            return updateDetails;
        }


        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private static void Progress(string message)
        {
            OnUpdateProgress?.Invoke(null, message);
        }

        /// <summary>
        /// Placed under the entry assembly's folder, so it moves with the updater executable.
        /// </summary>
        public static string GetBackupDir()
        {
            return Path.Combine(GetAssemblyDir(), SolvonixUpdateBackup);
        }

        /// <summary>
        /// Returns the newest creation time among backup zips directly in the backup folder. It
        /// returns null when the folder is missing or holds no matching file.
        /// </summary>
        public static DateTime? GetLastBackupDate()
        {
            DateTime? last_download = null;

            var bkp_dir = GetBackupDir();
            if (Directory.Exists(bkp_dir))
            {
                var files = Directory.EnumerateFiles(bkp_dir, SolvonixUpdateBackup + "-*.zip", SearchOption.TopDirectoryOnly).ToArray();
                foreach (var file in files)
                {
                    var dt = File.GetCreationTime(file);
                    // The first file found sets the value, and each later file replaces it only
                    // when created later.
                    if( ( last_download != null && last_download < dt) || ( last_download == null ) )
                    {
                        last_download = dt;
                    }
                }
            }

            return last_download;
        }

        /// <summary>
        /// Zips every file under the product folder into a new timestamped archive in the backup
        /// folder and returns the archive's path. Log files, the log archive folder and earlier
        /// backups are left out.
        /// </summary>
        public static string CreateBackup()
        {
            Progress("Wykonywanie kopii zapasowej...");

            string product_dir = GetAssemblyDir();
            var backup_dir = GetBackupDir();
            // The trailing backslash makes the URI a directory, so relative paths are computed
            // from inside the product folder rather than from its parent.
            var product_dir_uri = new Uri(product_dir + "\\"); 
            // Names are precise to the second. FileMode.CreateNew below throws if a backup with
            // the same name already exists, rather than overwriting it.
            var tmp_zip = Path.Combine(backup_dir, String.Format("{0}-{1:yyyy-MM-dd HHmmss}.zip", SolvonixUpdateBackup, DateTime.Now));
            var log_archive_dir_uri = Path.Combine(product_dir, "log-archive");

            try
            {
                // Run only so that backing up fails in a folder that holds no known product; the
                // result is not used.
                var product = IdentifyProduct();
            }
            catch (Exception ex)
            {
                throw new Exception("Nie udało się zidentyfikować produktu: " + ex.Message, ex);
            }

            Progress("Kompresowanie...");
            try
            {
                if (!Directory.Exists(backup_dir))
                {
                    Directory.CreateDirectory(backup_dir);
                }

                // The file list is taken before the zip is created, but the backup folder is also
                // excluded below, so the archive being written cannot include itself.
                var files = Directory.EnumerateFiles(product_dir, "*.*", SearchOption.AllDirectories).ToArray();

                using (var fs = new FileStream(tmp_zip, FileMode.CreateNew))
                using (var zip = new ZipArchive(fs, ZipArchiveMode.Create))
                {
                    foreach( var fl in files)
                    {
                        // All three tests are case-insensitive prefix or suffix checks on the full
                        // path.
                        if( !fl.StartsWith(log_archive_dir_uri, true, System.Globalization.CultureInfo.InvariantCulture) 
                            && !fl.EndsWith(".log.txt", true, System.Globalization.CultureInfo.InvariantCulture)
                            && !fl.StartsWith(backup_dir, true, System.Globalization.CultureInfo.InvariantCulture))
                        {
                            // For example, product folder C:\app and file C:\app\sub\a.dll give
                            // the entry name sub/a.dll.
                            var fl_uri = product_dir_uri.MakeRelativeUri(new Uri(fl));
                            zip.CreateEntryFromFile(fl, fl_uri.ToString().Trim(new char[] { '"' }));
                        }
                    }
                }

                Progress("Kopia zapasowa ukończona. Plik kopii: " + tmp_zip);
            }
            catch (Exception ex)
            {
                throw new Exception("Kopia zapasowana została przerwana z powodu błędu: " + ex.Message, ex);
            }

            return tmp_zip;
        }


        /// <summary>
        /// The update archive is downloaded to a temporary file before anything is stopped, so a
        /// failed download leaves all processes and services running. Errors during stopping,
        /// checking or extracting are wrapped, and the restarts in finally still run.
        /// </summary>
        internal static void GetUpdate(UpdateDetails updateDetails)
        {
            SolvonixProduct product = null;
            string product_dir = GetAssemblyDir();
            // Start out empty so that finally has nothing to restart when a step fails before
            // anything was stopped.
            IEnumerable<SolvonixProduct.ProductProcess> stopped_processes_to_restart = new SolvonixProduct.ProductProcess[] { };
            IEnumerable<String> stopped_services_to_restart = new string[] { };

            try
            {
                product = IdentifyProduct();
            }
            catch (Exception ex)
            {
                throw new Exception("Nie udało się zidentyfikować produktu: " + ex.Message, ex);
            }


            Progress("Pobieranie aktualizacji...");

            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            var tmp_zip = Path.GetTempFileName();
            DownloadFile(updateDetails, tmp_zip);

            try
            {
                // Each list may be null; services_to_stop is never assigned in GetProductInfo. The
                // null-conditional check skips such lists.
                if (product.processes_to_stop?.Any() == true)
                {
                    StopProcessess(product.processes_to_stop);
                }


                if (product.services_to_stop?.Any() == true)
                {
                    StopServices(product.services_to_stop);
                }


                // Only the processes and services this method actually stopped are collected. Ones
                // that were not running are therefore not started afterwards.
                if (product.processes_to_restart?.Any() == true)
                {
                    stopped_processes_to_restart = StopProcessess(product.processes_to_restart);
                }


                if (product.services_to_restart?.Any() == true)
                {
                    stopped_services_to_restart = StopServices(product.services_to_restart);
                }


                // extract archive content
                Progress("Wypakowywanie archiwum...");
                using (var zip = ZipFile.OpenRead(tmp_zip))
                {
                    // Runs before any entry is extracted, so a locked target aborts the update
                    // with no file overwritten.
                    CheckFilesAreWritable(zip, product_dir);
                    ExtractZip(zip, product_dir);
                }

                // Runs only after a successful extraction; on its own failure it emits a warning
                // instead of throwing.
                SetFilePermissions(product_dir);
            }
            catch (Exception ex)
            {
                throw new Exception("Aktualizacja została przerwana z powodu błędu: " + ex.Message, ex);
            }
            finally
            {
                // Services are started before processes, and only the restart lists are used. The
                // processes and services stopped from the stop-only lists stay stopped.
                if (stopped_services_to_restart.Any())
                {
                    StartServices(stopped_services_to_restart);
                }
                if (stopped_processes_to_restart.Any())
                {
                    StartProcesses(stopped_processes_to_restart);
                }
                File.Delete(tmp_zip);
            }
        }

        /// <summary>
        /// Writes a temporary batch script into the folder and runs it hidden with the quoted
        /// folder path as its argument. It waits for the script to finish and then deletes it. Any
        /// exception becomes a progress warning.
        /// </summary>
        private static void SetFilePermissions(string dir)
        {
            Progress("Ustawianie uprawnień do plików...");

            try
            {
                var after_install_path = Path.Combine(dir, "after-install.cmd");

                // icacls grants inheritable read and execute rights on the whole tree. One line
                // names the group in Polish and one in English, so whichever name the system uses
                // takes effect.
                File.WriteAllText(after_install_path,
                        "@echo off\r\n" +
                        "icacls %1 /grant Wszyscy:(OI)(CI)RX /T\r\n" +
                        "icacls %1 /grant Everyone:(OI)(CI)RX /T\r\n"
                    );

                var proc = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo()
                {
                    FileName = after_install_path,
                    Arguments = '"' + dir.ToString() + '"',
                    WorkingDirectory = dir,
                    CreateNoWindow = true,
                    WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden
                });
                proc.WaitForExit();

                File.Delete(after_install_path);
            }
            catch (Exception ex)
            {
                Progress("OSTRZEŻENIE: Stosowanie uprawnień plików nie powiodło się: " + ex.Message);
            }
        }

        /// <summary>
        /// Each entry path is resolved through GetEntryDestination. Entries with an empty Name are
        /// directory entries and are skipped; missing folders are created on demand, and existing
        /// files are overwritten.
        /// </summary>
        private static void ExtractZip(ZipArchive zip, string dir)
        {
            foreach (var e in zip.Entries)
            {
                var newdestfile = GetEntryDestination(dir, e);
                var directory = Path.GetDirectoryName(newdestfile);
                if (!string.IsNullOrEmpty(e.Name))
                {
                    if (!Directory.Exists(directory))
                    {
                        Directory.CreateDirectory(directory);
                    }

                    if (!String.IsNullOrEmpty(e.Name))
                        e.ExtractToFile(newdestfile, true);
                }
            }
        }


        /// <summary>
        /// Collects every existing target file that cannot be opened into one error listing all of
        /// them, so the user can close everything at once.
        /// </summary>
        private static void CheckFilesAreWritable(ZipArchive zip, string dir)
        {
            var locked_files = new List<string>();
            foreach (var e in zip.Entries)
            {
                if (!string.IsNullOrEmpty(e.Name))
                {
                    // Called outside the try, so an entry whose path leaves the folder throws
                    // straight out instead of being listed.
                    var newdestfile = GetEntryDestination(dir, e);
                    try
                    {
                        // Files that do not exist yet need no check, since extraction will create
                        // them.
                        if (File.Exists(newdestfile) && !Directory.Exists(newdestfile))
                        {
                            if (IsFileLocked(newdestfile))
                            {
                                throw new Exception("Plik jest zablokowany");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        locked_files.Add(newdestfile + ": " + ex.Message);
                    }
                }
            }

            if (locked_files.Any())
            {
                throw new Exception("Nie można uzyskać dostępu do plików:\r\n\t" + string.Join("\r\n\t", locked_files) + ".\r\nZamknij wszystkie procesy skojarzone z produktem.");
            }
        }


        /// <summary>
        /// Resolves an entry to an absolute path and rejects any entry that would land outside the
        /// target folder.
        /// </summary>
        private static string GetEntryDestination(string dir, ZipArchiveEntry e)
        {
            var base_dir = Path.GetFullPath(dir);
            // The trailing separator keeps a sibling folder from passing the prefix test. With dir
            // C:\app, a path in C:\app2 does not start with C:\app\.
            if (!base_dir.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                base_dir += Path.DirectorySeparatorChar;
            }
            // GetFullPath collapses .. segments. With dir C:\app, an entry ..\x.dll resolves to
            // C:\x.dll, fails the prefix test and throws.
            var dest = Path.GetFullPath(Path.Combine(base_dir, e.FullName));
            if (!dest.StartsWith(base_dir, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("Nieprawidłowa ścieżka pliku w archiwum: " + e.FullName);
            }
            return dest;
        }

        /// <summary>
        /// Tries to open the file. A sharing or lock failure counts as locked, and any other
        /// IOException counts as not locked. Exceptions other than IOException reach the caller,
        /// which records them.
        /// </summary>
        private static bool IsFileLocked(string filePath)
        {
            try
            {
                using (System.IO.File.Open(filePath, System.IO.FileMode.Open)) { }
            }
            catch (System.IO.IOException e)
            {
                // The low 16 bits of the HRESULT hold the Win32 error code. For example,
                // 0x80070020 masked gives 0x20, which is 32, the sharing violation; 33 is the lock
                // violation.
                var errorCode = System.Runtime.InteropServices.Marshal.GetHRForException(e) & ((1 << 16) - 1);
                return errorCode == 32 || errorCode == 33;
            }

            return false;
        }



        /// <summary>
        /// Kills each listed process by image name and returns those that had at least one running
        /// instance, so the caller restarts only those.
        /// </summary>
        private static IEnumerable<SolvonixProduct.ProductProcess> StopProcessess(SolvonixProduct.ProductProcess[] processes_to_restart)
        {
            var l = new List<SolvonixProduct.ProductProcess>();

            // The cast makes Join print each element through ProductProcess.ToString, that is, its
            // image name.
            Progress("Zatrzymywanie procesów: " + string.Join(", ", (object[])processes_to_restart));
            foreach (var p in processes_to_restart)
            {
                if (KillProcess(p.image_name))
                {
                    l.Add(p);
                }
            }

            return l;
        }

        /// <summary>
        /// Stops each named service that is running and returns the names actually stopped, for
        /// later restart.
        /// </summary>
        private static IEnumerable<String> StopServices(string[] services_to_stop)
        {
            var l = new List<String>();

            Progress("Zatrzymywanie usług: " + string.Join(", ", services_to_stop));
            foreach (var p in services_to_stop)
            {
                if (KillService(p))
                {
                    l.Add(p);
                }
            }

            return l;
        }

        /// <summary>
        /// Failures are reported by StartService itself, so one service failing does not prevent
        /// the rest from starting.
        /// </summary>
        private static void StartServices(IEnumerable<string> services_to_start)
        {
            Progress("Uruchamianie usług: " + string.Join(", ", services_to_start));
            foreach (var process in services_to_start)
            {
                StartService(process);
            }
        }

        private static void StartProcesses(IEnumerable<SolvonixProduct.ProductProcess> processes_to_start)
        {
            Progress("Uruchamianie procesów: " + string.Join(", ", processes_to_start));
            foreach (var process in processes_to_start)
            {
                StartProcess(process);
            }
        }


        /// <summary>
        /// Failures are reported as a progress warning instead of thrown, because this runs from
        /// GetUpdate's finally block.
        /// </summary>
        private static void StartProcess(SolvonixProduct.ProductProcess process)
        {
            try
            {
                var p = new System.Diagnostics.Process();
                p.StartInfo = new System.Diagnostics.ProcessStartInfo();
                p.StartInfo.FileName = process.path;
                // The working directory is the folder of the executable, which here is the product
                // folder.
                p.StartInfo.WorkingDirectory = Path.GetDirectoryName(process.path);
                p.Start();
            }
            catch (Exception ex)
            {
                Progress("OSTRZEŻENIE: Uruchamianie procesu '" + process.path + "' nie powiodło się: " + ex.Message);
            }
        }


        /// <summary>
        /// Starts the service only if its status is Stopped, then waits up to two minutes for
        /// Running. Any error, including that timeout, becomes a warning.
        /// </summary>
        private static void StartService(string service_name)
        {
            try
            {
                using (var svc = new ServiceController())
                {
                    svc.ServiceName = service_name;
                    if (svc.Status.HasFlag(ServiceControllerStatus.Stopped))
                    {
                        svc.Start();
                        svc.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(2));
                    }
                }

            }
            catch (Exception ex)
            {
                Progress("OSTRZEŻENIE: Uruchamianie usługi '" + service_name + "' nie powiodło się: " + ex.Message);
            }
        }

        /// <summary>
        /// Kills processes that are not restarted afterwards, so the results of KillProcess are
        /// ignored.
        /// </summary>
        private static void StopProcessess(string[] processes_to_stop)
        {
            Progress("Zatrzymywanie procesów: " + string.Join(", ", processes_to_stop));
            foreach (var process in processes_to_stop)
            {
                KillProcess(process);
            }
        }




        /// <summary>
        /// Kills every running instance whose name plus .exe matches the given image name, ignoring
        /// case, and waits for each one to exit. It returns true if at least one was killed. Errors
        /// are wrapped with the image name.
        /// </summary>
        private static bool KillProcess(string process_name)
        {
            try
            {
                bool stopped = false;

                // GetProcessesByName expects a name without extension, so SubSync2.exe is looked
                // up as SubSync2. The match just below adds .exe back, so a name given without
                // .exe never matches.
                foreach (System.Diagnostics.Process proc in System.Diagnostics.Process.GetProcessesByName(Path.GetFileNameWithoutExtension(process_name)))
                {
                    if (String.Compare((proc.ProcessName + ".exe"), process_name, true) == 0)
                    {
                        proc.Kill();
                        proc.WaitForExit();
                        stopped = true;
                    }
                }

                return stopped;
            }
            catch (Exception ex)
            {
                throw new Exception("Zatrzymywanie procesu '" + process_name + "' nie powiodło się: " + ex.Message, ex);
            }
        }




        /// <summary>
        /// Looks up services by name, ignoring case, and stops those in the Running state. It
        /// returns true if any was stopped, and errors are wrapped with the service name.
        /// </summary>
        private static bool KillService(string service_name)
        {
            try
            {
                bool stopped = false;

                var serviceControllers = ServiceController.GetServices();
                foreach (System.ServiceProcess.ServiceController svc in serviceControllers.Where(s => String.Compare(s.ServiceName, service_name, true) == 0))
                {
                    if (svc.Status.HasFlag(ServiceControllerStatus.Running))
                    {
                        svc.Stop();
                        // Without a timeout this waits until the service reports Stopped.
                        svc.WaitForStatus(ServiceControllerStatus.Stopped);
                        stopped = true;
                    }
                }

                return stopped;
            }
            catch (Exception ex)
            {
                throw new Exception("Zatrzymywanie usługi '" + service_name + "' nie powiodło się: " + ex.Message, ex);
            }
        }


        /// <summary>
        /// Downloads the archive from the URL returned by the server, using the same TLS error
        /// handling as GetUpdateDetailsForProduct.
        /// </summary>
        private static void DownloadFile(UpdateDetails updateDetails, string tmp_zip)
        {
            try
            {
                using (var client = new WebClient())
                {
                    client.DownloadFile(updateDetails.downloadUrl, tmp_zip);
                }


            }
            catch (Exception ex)
            {
                if (ex.InnerException != null && ex.InnerException.GetType() == typeof(System.Security.Authentication.AuthenticationException))
                {
                    throw new Exception("Nie można ustanowić bezpiecznego połączenia z serwerem aktualizacji: '" + ex.Message + "'\r\n'" + ex.InnerException.Message + "'");
                }
                throw new Exception("Wystąpił problem podczas pobierania aktualizacji: '" + ex.Message + "'", ex);
            }
        }

        /// <summary>
        /// Checks the ProductName values in declaration order and uses the first one whose
        /// executable exists in the updater's folder. If several executables exist, the enum order
        /// decides which one wins.
        /// </summary>
        public static SolvonixProduct IdentifyProduct()
        {
            var dir = GetAssemblyDir();
            foreach (var p in (ProductName[])Enum.GetValues(typeof(ProductName)))
            {
                var path = Path.Combine(dir, String.Format("{0:G}.exe", p));
                if (File.Exists(path))
                {
                    return GetProductInfo(p, path);
                }
            }

            throw new Exception("Nie udało się pobrać informacji o produkcie. Czy uruchamiasz Aktualizatora z właściwego katalogu?");
        }

        /// <summary>
        /// Reads the version, the beta flag and the timestamp from the executable, then fills in
        /// the processes and services to handle for that product. Any failure while reading the
        /// file is wrapped as a version-information error.
        /// </summary>
        private static SolvonixProduct GetProductInfo(ProductName product_name, string path)
        {
            Version ver = null;
            DateTime? ts = null;
            string dir = GetAssemblyDir();
            var is_beta = false;

            try
            {
                // FileVersion must parse as a Version. A missing or non-numeric value makes
                // Version.Parse throw, which is caught just below.
                var fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(path);
                ts = File.GetLastWriteTime(path);                
                var txt = fvi.FileVersion;
                // Only the exact trademark text Beta marks a build as beta; the comparison is
                // case-sensitive.
                is_beta = (fvi.LegalTrademarks == "Beta");

                ver = Version.Parse(txt);
            }
            catch (Exception ex)
            {
                throw new Exception("Nie udało się pobrać informacji o wersji produktu: '" + ex.Message + "'", ex);
            }

            var p = new SolvonixProduct();

            p.current_version = ver;
            p.fix_dir_permissions = true;
            // These helper tools are killed for every product and are not started again.
            p.processes_to_stop = new string[] { "DiagTool.exe", "APWDiagTool.exe", "LogViewer.exe" };
            p.is_beta = is_beta;
            p.ts = ts;

            // Each case sets the product's restart lists. SymSync has no service, so its
            // services_to_restart stays null and GetUpdate skips it.
            switch (product_name)
            {
                case ProductName.SubSync2:
                    p.name = ProductName.SubSync2;
                    p.processes_to_restart = new SolvonixProduct.ProductProcess[] {
                    new SolvonixProduct.ProductProcess("SubSync2.exe", Path.Combine(dir, "SubSync2.exe")),
                    new SolvonixProduct.ProductProcess("UserConsole.exe", Path.Combine(dir, "UserConsole.exe")),
                    };
                    p.services_to_restart = new string[] { "SubSyncService" };
                    break;

                case ProductName.WfSync:
                    p.name = ProductName.WfSync;
                    p.processes_to_restart = new SolvonixProduct.ProductProcess[] {
                    new SolvonixProduct.ProductProcess("WfSync.exe", Path.Combine(dir, "WfSync.exe")),
                    new SolvonixProduct.ProductProcess("UserConsole.exe", Path.Combine(dir, "UserConsole.exe")),
                    };
                    p.services_to_restart = new string[] { "WfSyncService" };
                    break;

                case ProductName.SymSync:
                    p.name = ProductName.SymSync;
                    p.processes_to_restart = new SolvonixProduct.ProductProcess[] {
                    new SolvonixProduct.ProductProcess("SymSync.exe", Path.Combine(dir, "SymSync.exe")),
                    };
                    break;
                case ProductName.SymSyncPro:
                    p.name = ProductName.SymSyncPro;
                    p.processes_to_restart = new SolvonixProduct.ProductProcess[] {
                    new SolvonixProduct.ProductProcess("SymSyncPro.exe", Path.Combine(dir, "SymSyncPro.exe")),
                    new SolvonixProduct.ProductProcess("UserConsole.exe", Path.Combine(dir, "UserConsole.exe")),
                    };
                    p.services_to_restart = new string[] { "SymSyncProService" };
                    break;

                case ProductName.AllegroPriceWars:
                    p.name = ProductName.AllegroPriceWars;
                    p.processes_to_restart = new SolvonixProduct.ProductProcess[] {
                    new SolvonixProduct.ProductProcess("AllegroPriceWars.exe", Path.Combine(dir, "AllegroPriceWars.exe"))
                    };
                    p.services_to_restart = new string[] { "APWService" };
                    break;
                case ProductName.PriceWizard:
                    p.name = ProductName.PriceWizard;
                    p.processes_to_restart = new SolvonixProduct.ProductProcess[] {
                    new SolvonixProduct.ProductProcess("PriceWizard.exe", Path.Combine(dir, "PriceWizard.exe"))
                    };
                    p.services_to_restart = new string[] { "PriceWizardService" };
                    break;

                case ProductName.OpSync:
                    p.name = ProductName.OpSync;
                    p.processes_to_restart = new SolvonixProduct.ProductProcess[] {
                    new SolvonixProduct.ProductProcess("OpSync.exe", Path.Combine(dir, "OpSync.exe")),
                    new SolvonixProduct.ProductProcess("UserConsole.exe", Path.Combine(dir, "UserConsole.exe")),
                    };
                    p.services_to_restart = new string[] { "OpSyncService" };
                    break;



                // Reached for any enum value that has no case above, so adding a product name also
                // needs a case here.
                default:
                    throw new Exception(String.Format("Nie udało się pobrać informacji o produkcie '{0:G}'", product_name));
            }


            return p;
        }

        /// <summary>
        /// The entry assembly is the running executable, so all product and backup paths are
        /// relative to the updater's own folder.
        /// </summary>
        private static string GetAssemblyLocation()
        {
            Assembly assembly = Assembly.GetEntryAssembly();
            return assembly.Location;
        }

        private static string GetAssemblyDir()
        {
            return Path.GetDirectoryName(GetAssemblyLocation());
        }

    }
}
