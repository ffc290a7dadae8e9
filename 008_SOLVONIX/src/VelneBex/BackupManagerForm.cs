/*
 * Window for making a backup of the product folder. It shows the date of the newest backup and
 * offers a link to the backup folder only when that folder exists. The button runs CreateBackup on
 * a BackgroundWorker while the form is disabled and a marquee bar shows. When the work completes,
 * the form is enabled again, the result or error is shown, and the backup folder is scanned again.
 */
using VelneBex.Properties;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace VelneBex
{
    public partial class BackupManagerForm : Form
    {
        public BackupManagerForm()
        {
            InitializeComponent();
            ScanBackupDirectory();
        }

        /// <summary>
        /// The label keeps its designer text when no backup exists. The link is enabled and shown
        /// only while the backup folder exists.
        /// </summary>
        private void ScanBackupDirectory()
        {
            var last = SOLVONIX.VelneBex.GetLastBackupDate();
            if (last != null)
            {
                label1.Text = String.Format("Data ostatniej kopii zapasowej: {0}", last);
            }
            var path = SOLVONIX.VelneBex.GetBackupDir();
            linkLabel1.Enabled = (path != null && Directory.Exists(path));
            linkLabel1.Visible = linkLabel1.Enabled;

        }

        private void BackupManagerForm_Load(object sender, EventArgs e)
        {

        }

        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                // Passing a folder path lets the shell open it; any failure is shown in an error
                // box.
                Process.Start(SOLVONIX.VelneBex.GetBackupDir());
            }
            catch (Exception ex)
            {
                ErrorBox(ex);
            }
        }

        private void ErrorBox(Exception e)
        {
            MessageBox.Show(this, e.Message, "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Disabling the whole form blocks a second click until the worker finishes.
        /// </summary>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            var backupWorker = new BackgroundWorker();
            backupWorker.DoWork += Bw_backup_DoWork;
            backupWorker.RunWorkerCompleted += Bw_backup_RunWorkerCompleted; 
            this.Enabled = false;
            progressBar1.Visible = true;
            backupWorker.RunWorkerAsync();
        }

        /// <summary>
        /// An exception thrown by CreateBackup in DoWork arrives here as e.Error rather than
        /// crashing the worker. Rescanning afterwards shows the new date and reveals the link once
        /// the folder exists.
        /// </summary>
        private void Bw_backup_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.Invoke((Action)(() =>
            {
                progressBar1.Visible = false;
                this.Enabled = true;
                if (e.Error == null)
                {
                    MessageBox.Show(this, "Kopia zapasowa wykonana pomyślnie");
                }
                else
                {
                    ErrorBox(e.Error);
                }
                ScanBackupDirectory();
            }));
        }

        private void Bw_backup_DoWork(object sender, DoWorkEventArgs e)
        {
            SOLVONIX.VelneBex.CreateBackup();
        }
    }
}
