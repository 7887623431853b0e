/*
 * Builds plugin fixtures for the engine tests. Reset clears the plugins folder and registry file
 * and installs a new root editor and branding for a product; Plugin writes C# source for a minimal
 * IPlugin; Add compiles sources into one DLL per folder; Host chains the three to fetch the host
 * the engine gave a plugin. Reset must come before Add, since it deletes everything under Root.
 */
using System;
using System.CodeDom.Compiler;
using System.IO;
using Microsoft.CSharp;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.PluginAPIKit;

namespace TELTATRO.PluginEngineKit.Tests
{
    /// <summary>Puts plugin DLLs, compiled from source, under plugins: and sets up the stand-in host.</summary>
    static class PluginFolder
    {
        public static string Root
        {
            // Resolved through the plugins: URL each time it is read.
            get { return new Url("plugins:").ToFileSystemPath(); }
        }

        /// <summary>Empties plugins: and the registry, and makes a root editor for the product.</summary>
        public static Editor Reset(string product = "Flare")
        {
            if (Directory.Exists(Root))
                Directory.Delete(Root, true);
            // Removes the registry file next to the test binaries so registry state starts empty.
            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "registry.txt"));
            var editor = new Editor();
            Application.Shared.Title = product;
            Application.Shared.Company = "TELTATRO";
            Application.Shared.RegistryRoot = product;
            Application.Shared.PrimaryEditor = editor;
            Application.Shared.PluginNeedsRestart = false;
            // Only the exact string compared here picks the second brand; any other string,
            // lower-case variants included, gives the default brand.
            Branding.Name = product == "Contributor" ? Brand.Contributor : Brand.Flare;
            return editor;
        }

        /// <summary>A plugin class named name whose members run the given statements.</summary>
        public static string Plugin(string name, string initialize = "", string execute = "")
        {
            // Initialize runs its statements before setting Host, and Execute before marking the
            // plugin active, so a throw leaves Host unset or the plugin inactive; name is pasted
            // unescaped, so it must be a valid identifier.
            return "public class " + name + " : TELTATRO.PluginAPIKit.IPlugin {\n"
                + " public static TELTATRO.PluginAPIKit.IHost Host; bool mActive;\n"
                + " public void Initialize(TELTATRO.PluginAPIKit.IHost host) { " + initialize + " Host = host; }\n"
                + " public string GetName() { return \"" + name + "\"; }\n"
                + " public string GetDescription() { return \"" + name + " plugin\"; }\n"
                + " public string GetVersion() { return \"1.0\"; }\n"
                + " public bool IsActivated { get { return mActive; } }\n"
                + " public void Execute() { " + execute + " mActive = true; }\n"
                + " public void Stop() { mActive = false; }\n}\n";
        }

        /// <summary>The host that the engine hands to a plugin, under a fresh root editor.</summary>
        public static IHost Host(string product = "Flare")
        {
            Reset(product);
            string id = "P" + Guid.NewGuid().ToString("N");
            Add(id, Plugin(id));
            // Reset emptied the folder, so Plugins[0] is the one plugin just compiled.
            object plugin = new PluginEngine().Plugins[0];
            return (IHost)plugin.GetType().GetField("Host").GetValue(null);
        }

        /// <summary>Compiles the source into plugins:folder/folder.dll.</summary>
        public static void Add(string folder, params string[] sources)
        {
            string dir = Path.Combine(Root, folder);
            Directory.CreateDirectory(dir);
            // The DLL takes the folder's name, giving the folder/folder.dll layout.
            var parameters = new CompilerParameters { OutputAssembly = Path.Combine(dir, folder + ".dll") };
            parameters.ReferencedAssemblies.Add("System.dll");
            // Plugin sources may use only System and the plugin API assembly.
            parameters.ReferencedAssemblies.Add(typeof(IPlugin).Assembly.Location);
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, sources);
            // Only the first compiler error is thrown, so a broken source fails the test at once.
            if (results.Errors.HasErrors)
                throw new InvalidOperationException(results.Errors[0].ToString());
        }
    }
}
