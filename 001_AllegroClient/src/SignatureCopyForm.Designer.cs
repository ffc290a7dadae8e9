namespace AllegroClient
{
    partial class SignatureCopyForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SignatureCopyForm));
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.toolStripProgressBar1 = new System.Windows.Forms.ToolStripProgressBar();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.IsChecked = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.NumerAukcji = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TytułAukcji = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.GTIN = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Sygnatura = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Status = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.zaznaczWszystkieToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.odznaczWszystkieToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.odwróćZaznaczenieToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolStrip1
            // 
            this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButton1,
            this.toolStripButton2});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(1020, 25);
            this.toolStrip1.TabIndex = 0;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripProgressBar1});
            this.statusStrip1.Location = new System.Drawing.Point(0, 597);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(1020, 22);
            this.statusStrip1.TabIndex = 1;
            this.statusStrip1.Text = "statusStrip1";
            // 
            // toolStripProgressBar1
            // 
            this.toolStripProgressBar1.Name = "toolStripProgressBar1";
            this.toolStripProgressBar1.Size = new System.Drawing.Size(100, 16);
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton1.Image")));
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new System.Drawing.Size(95, 22);
            this.toolStripButton1.Text = "Odśwież listę";
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // toolStripButton2
            // 
            this.toolStripButton2.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton2.Image")));
            this.toolStripButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Size = new System.Drawing.Size(73, 22);
            this.toolStripButton2.Text = "Wykonaj";
            this.toolStripButton2.Click += new System.EventHandler(this.toolStripButton2_Click);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.IsChecked,
            this.NumerAukcji,
            this.TytułAukcji,
            this.GTIN,
            this.Sygnatura,
            this.Status});
            this.dataGridView1.ContextMenuStrip = this.contextMenuStrip1;
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Location = new System.Drawing.Point(0, 25);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView1.Size = new System.Drawing.Size(1020, 572);
            this.dataGridView1.TabIndex = 2;
            this.dataGridView1.VirtualMode = true;
            this.dataGridView1.KeyUp += new System.Windows.Forms.KeyEventHandler(this.dataGridView1_KeyUp);
            this.dataGridView1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.dataGridView1_MouseUp);
            // 
            // IsChecked
            // 
            this.IsChecked.DataPropertyName = "IsChecked";
            this.IsChecked.FillWeight = 20F;
            this.IsChecked.HeaderText = "Wybór";
            this.IsChecked.Name = "IsChecked";
            this.IsChecked.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.IsChecked.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // NumerAukcji
            // 
            this.NumerAukcji.DataPropertyName = "NumerAukcji";
            this.NumerAukcji.HeaderText = "Numer aukcji";
            this.NumerAukcji.Name = "NumerAukcji";
            this.NumerAukcji.ReadOnly = true;
            // 
            // TytułAukcji
            // 
            this.TytułAukcji.DataPropertyName = "TytułAukcji";
            this.TytułAukcji.HeaderText = "Tytuł aukcji";
            this.TytułAukcji.Name = "TytułAukcji";
            this.TytułAukcji.ReadOnly = true;
            // 
            // GTIN
            // 
            this.GTIN.DataPropertyName = "GTIN";
            this.GTIN.HeaderText = "GTIN";
            this.GTIN.Name = "GTIN";
            this.GTIN.ReadOnly = true;
            // 
            // Sygnatura
            // 
            this.Sygnatura.DataPropertyName = "Sygnatura";
            this.Sygnatura.HeaderText = "Sygnatura";
            this.Sygnatura.Name = "Sygnatura";
            this.Sygnatura.ReadOnly = true;
            // 
            // Status
            // 
            this.Status.DataPropertyName = "Status";
            this.Status.HeaderText = "Status";
            this.Status.Name = "Status";
            this.Status.ReadOnly = true;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.zaznaczWszystkieToolStripMenuItem,
            this.odznaczWszystkieToolStripMenuItem,
            this.odwróćZaznaczenieToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(278, 92);
            // 
            // zaznaczWszystkieToolStripMenuItem
            // 
            this.zaznaczWszystkieToolStripMenuItem.Name = "zaznaczWszystkieToolStripMenuItem";
            this.zaznaczWszystkieToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl + +";
            this.zaznaczWszystkieToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Oemplus)));
            this.zaznaczWszystkieToolStripMenuItem.Size = new System.Drawing.Size(277, 22);
            this.zaznaczWszystkieToolStripMenuItem.Text = "Zaznacz wszystkie";
            this.zaznaczWszystkieToolStripMenuItem.Click += new System.EventHandler(this.zaznaczWszystkieToolStripMenuItem_Click);
            // 
            // odznaczWszystkieToolStripMenuItem
            // 
            this.odznaczWszystkieToolStripMenuItem.Name = "odznaczWszystkieToolStripMenuItem";
            this.odznaczWszystkieToolStripMenuItem.ShortcutKeyDisplayString = "Ctrl + -";
            this.odznaczWszystkieToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.OemMinus)));
            this.odznaczWszystkieToolStripMenuItem.Size = new System.Drawing.Size(277, 22);
            this.odznaczWszystkieToolStripMenuItem.Text = "Odznacz wszystkie";
            this.odznaczWszystkieToolStripMenuItem.Click += new System.EventHandler(this.zaznaczWszystkieToolStripMenuItem_Click);
            // 
            // odwróćZaznaczenieToolStripMenuItem
            // 
            this.odwróćZaznaczenieToolStripMenuItem.Name = "odwróćZaznaczenieToolStripMenuItem";
            this.odwróćZaznaczenieToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Space)));
            this.odwróćZaznaczenieToolStripMenuItem.Size = new System.Drawing.Size(277, 22);
            this.odwróćZaznaczenieToolStripMenuItem.Text = "Zaznacz/odznacz wybrane";
            this.odwróćZaznaczenieToolStripMenuItem.Click += new System.EventHandler(this.zaznaczWszystkieToolStripMenuItem_Click);
            // 
            // SignatureCopyForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1020, 619);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.toolStrip1);
            this.Name = "SignatureCopyForm";
            this.Text = "Kopiowanie GTIN do sygnatury";
            this.Load += new System.EventHandler(this.SignatureCopyForm_Load);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.statusStrip1.ResumeLayout(false);
            this.statusStrip1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.ToolStripProgressBar toolStripProgressBar1;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.ToolStripButton toolStripButton2;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.DataGridViewCheckBoxColumn IsChecked;
        private System.Windows.Forms.DataGridViewTextBoxColumn NumerAukcji;
        private System.Windows.Forms.DataGridViewTextBoxColumn TytułAukcji;
        private System.Windows.Forms.DataGridViewTextBoxColumn GTIN;
        private System.Windows.Forms.DataGridViewTextBoxColumn Sygnatura;
        private System.Windows.Forms.DataGridViewTextBoxColumn Status;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem zaznaczWszystkieToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem odznaczWszystkieToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem odwróćZaznaczenieToolStripMenuItem;
    }
}
