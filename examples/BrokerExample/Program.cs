// The host's part of using the Broker library, shown once: the settings file (BROKER_SETTINGS, else the
// default file), one connector from BrokerProxy.BrokerProxyFactory, one or more commands run by name in
// order on it, each followed by its arguments as a JSON array, each result printed as JSON (the first
// failure ends the run); or the platform's settings page in a window.
using Broker;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace BrokerExample
{
    static class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("BrokerExample PLATFORM COMMAND [ARGUMENTS_JSON_ARRAY] [COMMAND [ARGUMENTS_JSON_ARRAY] ...]   e.g. SOLVONIX GetOrderListCommand '[[],[],10]'");
                Console.Error.WriteLine("BrokerExample PLATFORM settings");
                return 2;
            }
            var platform = (StorePlatform)Enum.Parse(typeof(StorePlatform), args[0]);
            if (args[1] == "settings")
            {
                ShowSettings(platform);
                return 0;
            }
            var connector = BrokerProxy.BrokerProxyFactory(platform);
            for (int a = 1; a < args.Length; a++)
            {
                // a public member of the connector's own type (e.g. RefreshToken) is run by name as well
                var method = connector.GetType().GetMethods().Single(m => m.Name == args[a] && !m.IsStatic);
                var json = JArray.Parse(a + 1 < args.Length && args[a + 1].StartsWith("[") ? args[++a] : "[]");
                var arguments = method.GetParameters().Select((p, i) => json[i].ToObject(p.ParameterType)).ToArray();
                try
                {
                    var result = method.Invoke(connector, arguments);
                    Console.WriteLine(JsonConvert.SerializeObject(result, Formatting.Indented));
                }
                catch (TargetInvocationException ex)
                {
                    Console.Error.WriteLine(ex.InnerException.Message);
                    return 1;
                }
            }
            return 0;
        }

        // The platform's settings page in a plain window; the button tests the values on the page, saved or not.
        static void ShowSettings(StorePlatform platform)
        {
            var page = BrokerProxy.BrokerProxyFactory(platform).GetConfigPage();
            page.Dock = DockStyle.Fill;
            var test = new Button { Text = "Testuj połączenie", Dock = DockStyle.Bottom };
            test.Click += (s, e) =>
            {
                try
                {
                    MessageBox.Show(JsonConvert.SerializeObject(BrokerProxy.BrokerProxyFactory(page).TestCommand(), Formatting.Indented));
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            };
            var form = new Form { Text = platform.ToString("F"), Width = 640, Height = 420 };
            form.Controls.Add(page);
            form.Controls.Add(test);
            Application.Run(form);
        }
    }
}
