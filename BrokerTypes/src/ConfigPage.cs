using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SOLVONIX_Broker;

namespace Broker.BrokerTypes
{
    /// <summary>
    /// A platform's settings page: one row per setting key with its stored value, editable and
    /// saved with "Zapisz". It shows the keys in <see cref="keys"/> and every stored key that
    /// starts with the platform's name; rows can be added. A platform's
    /// Config.ConnectionSettings builds its context from the values on the page, saved or not:
    /// <code>public Context GetBrokerContext() { return FromPage(() => new Context(storePlatform, true)); }</code>
    /// </summary>
    public class ConfigPage : UserControl
    {
        public StorePlatform storePlatform { get; set; }

        /// <summary>Keys the page shows even when nothing is stored under them.</summary>
        protected readonly List<string> keys = new List<string>();

        readonly DataGridView grid = new DataGridView { Dock = DockStyle.Fill, AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill };

        public ConfigPage()
        {
            grid.Columns.Add("key", "Klucz");
            grid.Columns.Add("value", "Wartość");
            var save = new Button { Text = "Zapisz", Dock = DockStyle.Bottom };
            save.Click += (s, e) => Settings.Save(Values);
            Controls.Add(grid);
            Controls.Add(save);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            var stored = Settings.Load();
            var platform = storePlatform.ToString("F");
            grid.Rows.Clear();
            foreach (var key in keys.Concat(stored.Keys.Where(k => k.StartsWith(platform, StringComparison.OrdinalIgnoreCase))).Distinct())
                grid.Rows.Add(key, stored.TryGetValue(key, out var value) ? value : null);
        }

        /// <summary>The keys and values now on the page, saved or not.</summary>
        public Dictionary<string, string> Values
        {
            get
            {
                grid.EndEdit();
                return grid.Rows.Cast<DataGridViewRow>()
                    .Where(r => !r.IsNewRow && !string.IsNullOrWhiteSpace(r.Cells[0].Value as string))
                    .GroupBy(r => ((string)r.Cells[0].Value).Trim())
                    .ToDictionary(g => g.Key, g => g.Last().Cells[1].Value as string);
            }
        }

        /// <summary>Runs build (a context constructor reading Settings) with the page's values in place of the stored ones.</summary>
        protected T FromPage<T>(Func<T> build)
        {
            return Settings.ReadFrom(Values, build);
        }
    }
}
