/*
 * The constructor emits a one-method exe with a FileVersion and a version resource, saves it,
 * writes a config file beside the folder, creates a domain that loads from the test's base
 * directory, and executes the exe there so that it becomes that domain's entry assembly. Run then
 * creates a Runner inside the domain and calls it through a proxy, so the delegate and its
 * argument cross the boundary by serialization and the result must be able to come back. Dispose
 * unloads the domain before it deletes the folder and the config.
 */
using System;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;

namespace Broker.Tests
{
    // A temp product folder with a product exe (made here, with a FileVersion) that is the entry assembly of its own
    // AppDomain, as when the updater is started from the product folder. Run executes a non-capturing lambda there.
    public sealed class ProductDomain : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        readonly AppDomain domain;

        public ProductDomain(string updateServer = null, string product = "SymSync", string version = "1.1.0.0")
        {
            Directory.CreateDirectory(Dir);
            var exe = new AssemblyName(product);
            // Save access lets the dynamic assembly be written to Dir as a file.
            var builder = AppDomain.CurrentDomain.DefineDynamicAssembly(exe, AssemblyBuilderAccess.Save, Dir);
            builder.SetCustomAttribute(new CustomAttributeBuilder(typeof(AssemblyFileVersionAttribute).GetConstructor(new[] { typeof(string) }), new object[] { version }));
            // Builds the Win32 version resource from the assembly attributes, so readers of the
            // file version see the version string.
            builder.DefineVersionInfoResource();
            var type = builder.DefineDynamicModule(product, product + ".exe").DefineType("Program");
            var main = type.DefineMethod("Main", MethodAttributes.Public | MethodAttributes.Static, typeof(void), Type.EmptyTypes);
            // Main does nothing but return; it exists only so the assembly can be executed.
            main.GetILGenerator().Emit(OpCodes.Ret);
            type.CreateType();
            builder.SetEntryPoint(main);
            builder.Save(product + ".exe");

            // The config file lies next to the product folder, not inside it.
            var config = Dir + ".config";
            // A null updateServer is concatenated as an empty string, so the key is always
            // present.
            File.WriteAllText(config, "<configuration><appSettings><add key=\"UpdateServer\" value=\"" + updateServer + "\"/></appSettings></configuration>");
            // ApplicationBase is the test's own base directory, so the new domain can load the
            // test assembly that holds Runner.
            domain = AppDomain.CreateDomain(product, null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
            // Executing the exe is what makes it the entry assembly of the new domain.
            domain.ExecuteAssembly(Path.Combine(Dir, product + ".exe"));
        }

        public object Run(Func<string, object> code, string arg = null)
        {
            // The Runner is created inside the product domain and only a proxy comes back, so the
            // call below runs there.
            var runner = (Runner)domain.CreateInstanceAndUnwrap(typeof(Runner).Assembly.FullName, typeof(Runner).FullName);
            return runner.Run(code, arg);
        }

        class Runner : MarshalByRefObject
        {
            public object Run(Func<string, object> code, string arg) { return code(arg); }
        }

        public void Dispose()
        {
            AppDomain.Unload(domain);
            Directory.Delete(Dir, true);
            File.Delete(Dir + ".config");
        }
    }
}
