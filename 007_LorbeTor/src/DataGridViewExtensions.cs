using System.Windows.Forms;

namespace LorbeTor
{
    public static class DataGridViewExtensions
    {

        /// <summary>
        /// Ponowne zwiazanie ze źródłem danych w DataGridView.
        /// </summary>
        /// <param name="dgv">Komponent DataGridView</param>
        public static void RebindDataSource(this DataGridView dgv)
        {
            // Turning off column generation before rebinding keeps the designer columns instead of
            // adding generated ones.
            dgv.AutoGenerateColumns = false;
            // Clearing the current cell first ends any edit before the source is detached.
            dgv.CurrentCell = null;

            // Clearing and restoring the same source makes the grid drop and rebuild its rows.
            var dataSource = dgv.DataSource;
            dgv.DataSource = null;
            dgv.AutoGenerateColumns = false;
            dgv.DataSource = dataSource;
        }


        /// <summary>
        /// Wstrzymanie powiązania danych w DataGridView.
        /// </summary>
        /// <param name="dgv">Komponent DataGridView</param>
        public static void SuspendCurrencyManager(this DataGridView dgv, Form parent)
        {
            ((CurrencyManager)parent.BindingContext[dgv.DataSource]).SuspendBinding();
        }

        /// <summary>
        /// Wznowienie powiązania danych w DataGridView.
        /// </summary>
        /// <param name="dgv">Komponent DataGridView</param>
        public static void ResumeCurrencyManager(this DataGridView dgv, Form parent)
        {
            ((CurrencyManager)parent.BindingContext[dgv.DataSource]).ResumeBinding();
        }

        /// <summary>
        /// Resetowanie danych w DataGridView.
        /// </summary>
        /// <param name="dgv">Komponent DataGridView</param>
        public static void ResetCurrencyManager(this DataGridView dgv)
        {
            // The grid's own binding context is used here, whereas suspend and resume use the
            // parent form's.
            CurrencyManager currencyManager1 = (CurrencyManager)dgv.BindingContext[dgv.DataSource];
            if (currencyManager1 != null)
            {
                currencyManager1.Refresh();
            }
        }

        /// <summary>
        /// Uruchomienie obsługi podwójnego bufora dla DataGridView.
        /// </summary>
        /// <param name="dgv">Komponent DataGridView</param>
        public static void EnableDoubleBuffering(this DataGridView dgv)
        {
            try
            {
                // Double buffering is skipped in Remote Desktop sessions, where drawing to a back
                // buffer adds redraw traffic.
                if (!SystemInformation.TerminalServerSession)
                    dgv.GetType().GetProperty("DoubleBuffered", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(dgv, true, null);
            }
            catch
            {
                // A failed reflection lookup or set is swallowed, so the grid keeps its default
                // buffering.
                return;
            }
        }
    }
}
