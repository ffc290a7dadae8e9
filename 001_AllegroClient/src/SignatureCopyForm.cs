/*
 * Lists the account's sale offers that carry a GTIN and copies each checked offer's GTIN into its
 * external ID, shown as Sygnatura. Loading and copying both run on BackgroundWorker threads:
 * LockWindow disables the toolbar and grid before each run and the completion handlers re-enable
 * them, while InvokeEx and BeginInvokeEx marshal UI changes to the form's thread. Loading fetches
 * the offer list and then every offer on its own, and binds the results through sbl_offers, which
 * the copy step and the selection menu both read. Rows start checked when GTIN differs from
 * Sygnatura, and each copy writes a per-row Status.
 */
using SOLVONIX;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace AllegroClient
{
    public partial class SignatureCopyForm : Form
    {
        
        /// <summary>
        /// Supplied by the caller and used from worker threads for the list, fetch and update
        /// calls.
        /// </summary>
        private AllegroRESTClient client;
        
        /// <summary>
        /// Null before the first load and while a reload runs; the copy step and the selection menu
        /// treat null as nothing loaded.
        /// </summary>
        private SortableBindingList<OfferListItem> sbl_offers;

        public SignatureCopyForm(AllegroRESTClient client)
        {
            InitializeComponent();

            this.client = client;
        }

        // hack - komórki z checkboxem wejdą w tryb edycji już przy pierwszym kliknięciu
        private void dataGridView1_MouseUp(object sender, MouseEventArgs e) { dataGridView1.EndEdit(); }

        // hack - komórki z checkboxem wejdą w tryb edycji już przy pierwszym kliknięciu
        private void dataGridView1_KeyUp(object sender, KeyEventArgs e) { dataGridView1.EndEdit(); }

        private void SignatureCopyForm_Load(object sender, EventArgs ea)
        {
            // The first load reuses the refresh button's handler, so opening the form starts the
            // same background fetch.
            this.toolStripButton1_Click(sender, ea);
        }

        private void toolStripButton1_Click(object sender, EventArgs ea)
        {
            System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker();
            worker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.BwLoadList_DoWork);
            worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.BwLoadList_RunWorkerCompleted);

            // Unbinding the grid and clearing sbl_offers before the worker starts keeps old rows
            // from staying on screen while the list is rebuilt.
            if (this.dataGridView1.DataSource != null)
                this.dataGridView1.DataSource = null;

            this.sbl_offers = null;

            LockWindow();

            worker.RunWorkerAsync();
        }

        private void BwLoadList_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs ea)
        {
            // Runs after success and after a caught error alike, because DoWork handles its own
            // exceptions; Progress(0, 0) then empties the bar.
            UnlockWindow();
            Progress(0, 0);
        }

        private void LockWindow()
        {
            this.InvokeEx(() => 
            {
                this.toolStrip1.Enabled = false;
                this.dataGridView1.Enabled = false;
            });
        }

        private void UnlockWindow()
        {
            this.InvokeEx(() => 
            {
                this.toolStrip1.Enabled = true;
                this.dataGridView1.Enabled = true;
                this.toolStrip1.Refresh();
            });
        }

        private void BwLoadList_DoWork(object sender, System.ComponentModel.DoWorkEventArgs ea)
        {
            InvokeEx(() =>
            {
                // Marquee style stays until the offer count is known and the first Progress call
                // switches to continuous.
                this.toolStripProgressBar1.Style = ProgressBarStyle.Marquee;
            });

            try
            {
                var offers = this.client.GetSaleOffers();

                var bsize = 50;
                // For example 120 offers with bsize 50 give ceiling(2.4) = 3 batches; the bar
                // moves once per batch while each offer still costs its own GetOffer call.
                var batches = (int)Math.Ceiling((decimal)offers.Count() / (decimal)bsize);

                var full_offers = new List<REST_Types.GetSaleOffersResult.Offer>();

                for (int i = 0; i < batches; i++)
                {
                    Progress(i + 1, batches);

                    var offers_batch = offers.Skip(i * bsize).Take(bsize);

                    foreach (var o in offers_batch)
                    {
                        var full_offer = this.client.GetOffer(o.id.ToString());
                        // Offers whose full record has a blank GTIN are dropped here, so they
                        // never reach the grid and cannot be copied.
                        if (!string.IsNullOrWhiteSpace(full_offer.gtin))
                            full_offers.Add(full_offer);
                    }                    
                }

                // The list is built only after every fetch succeeds, so one failed GetOffer leaves
                // sbl_offers null and the grid unbound.
                this.sbl_offers = new SortableBindingList<OfferListItem>( full_offers.Select(o => new OfferListItem(o)));

                InvokeEx(() => 
                {
                    this.dataGridView1.AutoGenerateColumns = false;
                    this.dataGridView1.DataSource = this.sbl_offers;
                });

            }
            catch (Exception e)
            {
                this.ErrorBox(e);
            }
        }

        private void ErrorBox(Exception e)
        {
            InvokeEx(() => 
            {
                MessageBox.Show(this, e.Message + "\r\n" + e.StackTrace, "Błąd", MessageBoxButtons.OK, MessageBoxIcon.Error);
            });
        }

        /// <summary>
        /// Posted without waiting, so the worker is not held up by the UI. current is clamped to
        /// total, e.g. Progress(5, 3) shows 3 of 3, and Maximum is set before Value so Value never
        /// exceeds the old Maximum.
        /// </summary>
        private void Progress(int current, int total)
        {
            this.BeginInvokeEx(() => 
            {
                if (this.toolStripProgressBar1.Style != ProgressBarStyle.Continuous)
                    this.toolStripProgressBar1.Style = ProgressBarStyle.Continuous;

                if (current > total) current = total;

                if (this.toolStripProgressBar1.Maximum != total)
                    this.toolStripProgressBar1.Maximum = total;

                if (this.toolStripProgressBar1.Value != current)
                    this.toolStripProgressBar1.Value = current;
            });
        }

        /// <summary>
        /// When another thread calls after the handle exists, the action runs synchronously on the
        /// UI thread and any exception it throws is rethrown here, wrapped with the same message.
        /// With no handle and no invoke needed it runs inline; in any other case the action is not
        /// run.
        /// </summary>
        private void InvokeEx(Action action)
        {
            Exception ex = null;
            if (this.IsHandleCreated)
            {
                if (this.InvokeRequired)
                {
                    this.Invoke(new Action(() => {
                        try { action(); }
                        catch (Exception e) { ex = e; }
                    }));

                    if (ex != null) throw new Exception(ex.Message, ex);
                }
                else
                    action();
            }
            else if (!this.IsHandleCreated && !this.InvokeRequired)
                action();
        }

        /// <summary>
        /// Same branching as InvokeEx, but the cross-thread case is queued and not awaited, so its
        /// exceptions are raised on the UI thread, not back here.
        /// </summary>
        private void BeginInvokeEx(System.Action action)
        {
            if (this.IsHandleCreated)
            {
                if (this.InvokeRequired)
                    this.BeginInvoke(action);
                else
                    action();
            }
            else if (!this.IsHandleCreated && !this.InvokeRequired)
                action();
        }

        /// <summary>
        /// No check for a loaded list is made here; the worker reports an empty or missing
        /// selection itself.
        /// </summary>
        private void toolStripButton2_Click(object sender, EventArgs ea)
        {
            System.ComponentModel.BackgroundWorker worker = new System.ComponentModel.BackgroundWorker();
            worker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.BwExecuteCopying_DoWork);
            worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.BwExecuteCopying_RunWorkerCompleted);

            LockWindow();

            worker.RunWorkerAsync();
        }

        private void BwExecuteCopying_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs ea)
        {
            UnlockWindow();

            // Refresh is needed because OfferListItem raises no change notifications, so the
            // Status and Sygnatura values set by the worker would not repaint otherwise. The
            // message shows even after an error box.
            InvokeEx(() => 
            {
                this.dataGridView1.Refresh();
                MessageBox.Show("Zakończono");
            });
        }

        private void BwExecuteCopying_DoWork(object sender, System.ComponentModel.DoWorkEventArgs ea)
        {
            try
            {
                // The query is lazy: Any, the foreach and each Count() call enumerate sbl_offers
                // again, so the total is recounted for every row.
                var query = this.sbl_offers?.Where(o => o.IsChecked);
                if (query == null || !query.Any())
                    throw new Exception("Proszę wybrać jakieś oferty do zmiany");

                // Every row's status is cleared, not just the checked ones, so results from an
                // earlier run don't stay next to unprocessed rows.
                foreach (var o in this.sbl_offers)
                    o.Status = "";

                int progress = 0;
                foreach (var i in query)
                {
                    progress++;
                    Progress(progress, query.Count());

                    var message = "";
                    try
                    {
                        // Each offer has its own try, so one failure only sets that row's Status
                        // to the error message and the loop continues; Sygnatura changes locally
                        // only after a successful call.
                        this.client.SetOfferExternalId(i.NumerAukcji, i.GTIN);
                        // The setter replaces offer.external with a fresh object that carries only
                        // this id.
                        i.Sygnatura = i.GTIN;

                        message = "OK";
                    }
                    catch (Exception e)
                    {
                        message = e.Message;
                    }
                    finally
                    {
                        i.Status = message;
                    }
                }
            }
            catch (Exception e)
            {
                this.ErrorBox(e);
            }
        }

        /// <summary>
        /// Shared by all three menu items and told apart by sender: the toggle item flips only the
        /// rows selected in the grid, the other two set every loaded row.
        /// </summary>
        private void zaznaczWszystkieToolStripMenuItem_Click(object sender, EventArgs ea)
        {
            if (this.sbl_offers == null) return;
            if (sender == this.odwróćZaznaczenieToolStripMenuItem)
            {
                foreach (var row in this.dataGridView1.SelectedRows.OfType<DataGridViewRow>())
                {
                    var i = (OfferListItem)row.DataBoundItem;
                    i.IsChecked = !i.IsChecked;
                }
            }
            else
            {
                this.sbl_offers.ToList().ForEach(i =>
                {
                    if (sender == zaznaczWszystkieToolStripMenuItem)
                        i.IsChecked = true;
                    else if (sender == odznaczWszystkieToolStripMenuItem)
                        i.IsChecked = false;
                });
            }

            this.dataGridView1.Refresh();
        }

        /// <summary>
        /// Grid columns bind to these properties by DataPropertyName, so renaming a property breaks
        /// its column.
        /// </summary>
        public class OfferListItem
        {
            private REST_Types.GetSaleOffersResult.Offer offer;
            public long NumerAukcji => offer.id.Value;
            public bool IsChecked { get; set; }
            public string TytułAukcji => offer.name;
            public string GTIN => offer.gtin ?? "";
            public string Sygnatura
            {
                get => offer.external?.id ?? "";
                set { offer.external = new REST_Types.GetSaleOffersResult.External(); offer.external.id = value; }
            }
            public string Status { get; set; }

            public OfferListItem(REST_Types.GetSaleOffersResult.Offer offer)
            {
                this.offer = offer;
                // For example an offer with GTIN "X" and no external ID compares "X" with "" and
                // starts checked, while one whose external ID already equals its GTIN starts
                // unchecked.
                IsChecked = GTIN != Sygnatura;
            }
        }
    }
}
