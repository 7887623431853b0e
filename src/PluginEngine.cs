using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace TELTATRO.PluginEngineKit
{
	/// <summary>
	/// This class is used to deal with plugins, and plugin enablement.
	/// </summary>
	public class PluginEngine
	{
		/// <summary>
		/// Get the list of plugins detected.
		/// </summary>
		public IList<object> Plugins { get; private set; }
		
		/// <summary>
		/// Create a plugin engine
		/// </summary>
		public PluginEngine()
		{
			Plugins = new List<object>();
			DetectPlugins();
		}
		
		/// <summary>
		/// Detect all of the plugins installed.
		/// </summary>
		void DetectPlugins()
		{
			Plugins.Clear();
			string pluginDir = new CoreKit.Url("plugins:", CoreKit.UrlParseOptions.Default,
				System.UriKind.RelativeOrAbsolute).ToFileSystemPath();
			if (Directory.Exists(pluginDir))
			{
				foreach (string pluginFolder in Directory.GetDirectories(pluginDir))
				{
					foreach (string dll in Directory.GetFiles(pluginFolder, "*.dll"))
					{
						try
						{
							// LoadFile loads each DLL by path, so the same assembly name in two
							// plugin folders can load twice.
							Assembly assembly = Assembly.LoadFile(dll);
							InstantiateAssembly(assembly);
						}
						catch
						{
							// Any failure to load a DLL or to list its types is skipped silently.
							// Plugins already added from that DLL stay in the list.
							continue; //Not well formed assembly, just ignore
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Instantiate a plugin assembly and add it's plugin types to the list of found plugins.
		/// </summary>
		/// <param name="assembly">The assembly object to search through for plugins.</param>
		void InstantiateAssembly(Assembly assembly)
		{
			string registryRoot = AppKit.Application.Shared.RegistryRoot;
			//This is to assist with assemblies that might be side by side. If broken,
			//it won't start the one in question and will use whatever is installed in the GAC,
			//or if not found, an exception is thrown.
			ResolveEventHandler resolveHandler = (obj, r) =>
			{
				string rootPath = new FileInfo(assembly.Location).DirectoryName;
				string[] sAssemblyInfo = r.Name.Split(new char[] {',', ' '});
				string localName = Path.Combine(rootPath, sAssemblyInfo[0] + ".dll");
				if (File.Exists(localName))
					return Assembly.LoadFile(localName);
				return null;
			};
			// The handler stays attached while plugins from this assembly are listed, so their
			// dependencies still resolve when they are executed or stopped later.
			int pluginCount = Plugins.Count;
			AppDomain.CurrentDomain.AssemblyResolve += resolveHandler;
			try
			{
				foreach (Type t in assembly.GetTypes())
				{
					//We only want classes, and types which implement the base IPlugin plugin API type.
					if (t.IsClass && !t.IsNotPublic && (Array.Exists(t.GetInterfaces(), x => x == typeof(PluginAPIKit.IPlugin))))
					{
						try
						{
							object o = Activator.CreateInstance(t);
							//Give this plugin a way to interact with the host application in a limited way.
							//We will add the plugin to the collection after we initialize it.
							((PluginAPIKit.IPlugin)o).Initialize(HostFactory.CreateInstance(registryRoot));
							// A plugin whose Initialize throws is never added to the list.
							Plugins.Add(o);
						}
						catch
						{
							// Only this plugin is skipped; the others in the assembly are still listed.
						}
					}
				}
			}
			finally
			{
				if (Plugins.Count == pluginCount)
					AppDomain.CurrentDomain.AssemblyResolve -= resolveHandler;
			}
		}

		/// <summary>
		/// Activate any plugins that are listed in the registry to have Activated set to true
		/// </summary>
		public void StartupActivatedPlugins()
		{
			foreach (object o in Plugins)
			{
				PluginAPIKit.IPlugin p = (PluginAPIKit.IPlugin)o;
				string name = null;
				try
				{
					name = p.GetName();
					// The registry key is built from the name the plugin reports. A failing plugin
					// is reported and the rest still start.
					bool bRun = CoreKit.Registry.Shared.GetBool("Plugins/" + name + "/Activated", false);
					if (bRun)
					{
						p.Execute();
					}
				}
				catch (Exception ex)
				{
					ReportStartupFailure(name ?? o.GetType().FullName, ex);
				}
			}
			AppKit.Editor editor = AppKit.Application.Shared.PrimaryEditor?.MainRootEditor;
			// Panes restored from the layout that no started plugin claimed are closed once all
			// plugins have run.
			editor?.CloseUnclaimedPluginPanes();
		}

		static void ReportStartupFailure(string pluginName, Exception ex)
		{
			// Failures while reporting are swallowed so one bad plugin cannot stop the others from
			// starting.
			try
			{
				AppKit.UserAssistent ua = AppKit.Application.Shared.PrimaryEditor?.UA;
				ua?.ReportException(string.Format("Failed to start plugin '{0}': {1}", pluginName, ex.Message));
			}
			catch
			{
			}
		}
	}
}
