/*
 * Checks two helpers: FileHelper.GetTempFileName, run inside a ProductDomain so that the product
 * exe is the entry assembly, and the DataGridView extensions for double buffering and for
 * suspending, resetting and rebinding the grid's CurrencyManager on a form that is really shown.
 */
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using LorbeTor;
using Xunit;

namespace Broker.Tests.LorbeTor
{
    public class LorbeTorTests
    {
        /// <summary>
        /// A public type with a public property, so that DataPropertyName binding can find Name.
        /// </summary>
        public class Row { public string Name { get; set; } }

        [Fact]
        public void GetTempFileName_GivesUnusedPathInAppFolder()
        {
            using (var product = new ProductDomain())
            {
                // The call runs inside the product's AppDomain, and the path is expected in a
                // SymSync folder under the temp path, matching the product name ProductDomain uses
                // by default.
                var path = (string)product.Run(_ => FileHelper.GetTempFileName());
                Assert.Equal(Path.Combine(Path.GetTempPath(), "SymSync"), Path.GetDirectoryName(path));
                Assert.True(Directory.Exists(Path.GetDirectoryName(path)));
                // The folder is created, but the returned file does not exist yet.
                Assert.False(File.Exists(path));
            }
        }

        [Fact]
        public void GridHelpers_SuspendResetAndRebindABoundGrid()
        {
            var rows = new List<Row> { new Row { Name = "a" } };
            using (var form = new Form())
            {
                var grid = new DataGridView { AutoGenerateColumns = false, AllowUserToAddRows = false };
                grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = "Name" });
                grid.DataSource = rows;
                form.Controls.Add(grid);
                // Showing the form creates the handles and the binding context that the currency
                // manager checks need.
                form.Show();
                grid.EnableDoubleBuffering();
                // DoubleBuffered is a protected property of Control, so it is read by reflection.
                Assert.True((bool)typeof(Control).GetProperty("DoubleBuffered", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(grid));

                var manager = (CurrencyManager)grid.BindingContext[rows];
                grid.SuspendCurrencyManager(form);
                Assert.True(manager.IsBindingSuspended);
                grid.ResumeCurrencyManager(form);
                Assert.False(manager.IsBindingSuspended);

                // List<T> raises no change events, so the added row appears only after the manager
                // is reset.
                rows.Add(new Row { Name = "b" });
                grid.ResetCurrencyManager();
                Assert.Equal(2, grid.Rows.Count);
                rows.Add(new Row { Name = "c" });
                grid.RebindDataSource();
                Assert.Equal(3, grid.Rows.Count);
                // A single column shows that rebinding did not generate columns, since
                // AutoGenerateColumns is false.
                Assert.Single(grid.Columns);
            }
        }
    }
}
