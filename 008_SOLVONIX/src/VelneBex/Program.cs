/*
 * Standalone updater. It checks for a new release and offers a newer beta only when the stable
 * release is not new. After the user confirms and optionally makes a backup, it installs the
 * update on a background worker while a log window shows progress. Errors from the check or the
 * dialogs end in an error box, and errors during installation are reported when the worker
 * completes.
 */
using SOLVONIX;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace VelneBex
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            try
            {
                UpdateDetails beta;
                var update = SOLVONIX.VelneBex.CheckForUpdates(out beta);
                var found = "Dostępna jest nowa wersja";
                // A newer stable release always wins, and the beta is taken only when the stable
                // one is not new and the beta is.
                if (!update.IsNewVersion && beta != null && beta.IsNewVersion)
                {
                    update = beta;
                    found = "Dostępna jest nowa wersja beta";
                }
                if (!update.IsNewVersion)
                {
                    MessageBox.Show("Brak nowszej wersji.", "Aktualizacja");
                    return;
                }
                if (MessageBox.Show(String.Format("{0}: {1}\r\n\r\n{2}\r\n\r\nZainstalować aktualizację?", found, update.version, update.desc),
                        "Aktualizacja", MessageBoxButtons.YesNo) != DialogResult.Yes)
                {
                    return;
                }
                if (MessageBox.Show("Czy przed aktualizacją wykonać kopię zapasową?", "Aktualizacja", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    using (var backup = new BackupManagerForm())
                    {
                        backup.ShowDialog();
                    }
                }

                var form = new Form { Text = "Aktualizacja", Icon = Properties.Resources.solvonix, Width = 600, Height = 300 };
                var log = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
                form.Controls.Add(log);
                // Messages can arrive from the worker thread running GetUpdate, so each one is
                // passed to the UI thread with BeginInvoke before it touches the text box.
                SOLVONIX.VelneBex.OnUpdateProgress += (s, message) => form.BeginInvoke((Action)(() => log.AppendText(message + "\r\n")));
                var worker = new BackgroundWorker();
                worker.DoWork += (s, e) => SOLVONIX.VelneBex.GetUpdate(update);
                worker.RunWorkerCompleted += (s, e) =>
                {
                    // e.Error holds any exception thrown by GetUpdate. The form closes either way,
                    // which ends Application.Run and so Main.
                    if (e.Error == null)
                        MessageBox.Show(form, "Aktualizacja zakończona pomyślnie", "Aktualizacja");
                    else
                        MessageBox.Show(form, e.Error.Message, "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    form.Close();
                };
                // The worker starts only once the form is shown, so the window handle exists
                // before any progress message calls BeginInvoke.
                form.Shown += (s, e) => worker.RunWorkerAsync();
                Application.Run(form);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
