// The host's part of using the Broker library, shown once: the settings file (BROKER_SETTINGS, else the
// default file), one connector from BrokerProxy.BrokerProxyFactory, one command run by name with its
// arguments as a JSON array, the result printed as JSON; or the platform's settings page in a window.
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
                Console.Error.WriteLine("BrokerExample PLATFORM COMMAND [ARGUMENTS_JSON_ARRAY]   e.g. SOLVONIX GetOrderListCommand '[[],[],10]'");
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
            // found on the connector itself, so its own public members (e.g. Allegro.RefreshToken) can be run too
            var method = connector.GetType().GetMethods().Single(m => m.Name == args[1] && !m.IsStatic);
            var json = JArray.Parse(args.Length > 2 ? args[2] : "[]");
            var arguments = method.GetParameters().Select((p, i) => json[i].ToObject(p.ParameterType)).ToArray();
            try
            {
                var result = method.Invoke(connector, arguments);
                Console.WriteLine(JsonConvert.SerializeObject(result, Formatting.Indented));
                return 0;
            }
            catch (TargetInvocationException ex)
            {
                Console.Error.WriteLine(ex.InnerException.Message);
                return 1;
            }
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
