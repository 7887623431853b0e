using System;
using System.Collections.Generic;
using System.ComponentModel;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.PluginAPIKit;
using System.Windows.Controls.Ribbon;
using Url = TELTATRO.CoreKit.Url;

namespace TELTATRO.PluginEngineKit
{
	/// <summary>
	/// Provides a complete implementation of PluginAPIKit.IRibbon required
	/// for the API plugin's use of the RIBBON UI
	/// </summary>
	public class PluginRibbon : IRibbon, IDisposable
	{
		private System.Windows.Controls.Ribbon.Ribbon mRibbon;
		public bool IsCollapsed 
		{
			get
			{
				return mRibbon.IsCollapsed;
			}
		}
		
		Editor mRootEditor = Application.Shared.PrimaryEditor.MainRootEditor;
		List<PluginRibbonTab> mPluginTabList = new List<PluginRibbonTab>();
		
		/// <summary>
		/// Create a plugin ribbon
		/// </summary>
		public PluginRibbon ()
		{
			// Becomes null if the editor's ribbon is not this Ribbon type; IsCollapsed and new
			// tabs then fail on use.
			mRibbon = mRootEditor.Ribbon as System.Windows.Controls.Ribbon.Ribbon;
		}

		/// <summary>
		/// Add a ribbon tab to the end of the list of existing ribbon tabs
		/// </summary>
		/// <param name="header">The header of the tab</param>
		/// <param name="keyTip">The key tip to be used by Microsoft's keytip implementation</param>
		/// <returns>A tab object that could be used to add ribbon groups</returns>
		public IRibbonTab AddNewRibbonTab(string header, string keyTip)
		{
			PluginRibbonTab tab = new PluginRibbonTab(header, mRibbon, keyTip);
			mPluginTabList.Add(tab);
			return tab;
		}
		
		/// <summary>
		/// Add a ribbon tab to the end of the list of existing ribbon tabs
		/// </summary>
		/// <param name="header">The header of the tab</param>
		/// <returns>A tab object that could be used to add ribbon groups</returns>
		public IRibbonTab AddNewRibbonTab(string header)
		{
			return AddNewRibbonTab(header, null);
		}

		/// <summary>
		/// Cleanup all of the new ribbon tabs, groups and ribbon controls added.
		/// </summary>
		public void Dispose()
		{
			// The tab list is not cleared, so calling Dispose twice disposes each tab twice.
			foreach (PluginRibbonTab t in mPluginTabList)
			{
				t.Dispose();
			}
		}

		/// <summary>
		/// Helper method for plugin code if they want to pass in a file system path
		/// than us. It normalizes plugin paths.
		/// </summary>
		/// <param name="url">A file system url</param>
		public static Uri BuildResourceUri(string url)
		{
			IUrl aUrl = new Url(url, UrlParseOptions.Default, UriKind.RelativeOrAbsolute);
			// Relative paths are taken under "plugins:". For example, "MyPlugin/icon.png" becomes
			// "plugins:MyPlugin/icon.png" before it is turned into a file-system path.
			if (aUrl.IsRelative)
			{
				aUrl = new Url("plugins:" + url, UrlParseOptions.Default, UriKind.RelativeOrAbsolute);
			}
			
			return new Uri(aUrl.ToFileSystemPath());
		}
	}
}
