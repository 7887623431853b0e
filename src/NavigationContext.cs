using System;
using System.Collections.Generic;
using System.Windows.Controls;
using TELTATRO.AppKit;
using TELTATRO.PluginAPIKit;
using System.Windows.Controls.Ribbon;
using TELTATRO.XmlTextWpfKit;
using TELTATRO.WpfKit.Extensions;

namespace TELTATRO.PluginEngineKit
{
	/// <summary>
	/// Navigation context, used by API plugins to extend the PT UI UX.
	/// </summary>
	public class NavigationContext : INavContext
	{
		PluginRibbon mPluginRibbon;
		Editor mRootEditor = Application.Shared.PrimaryEditor.MainRootEditor;
		StackPanel mMenuPanel;
		List<Command> mCommands;
		List<CustomToolBar> mCustomToolBars;
		List<RibbonMenuItem> mCustomToolStripMenus;
		List<PluginPane> mPluginPanes = new List<PluginPane>();

		/// <summary>
		/// Create a context object
		/// </summary>
		public NavigationContext()
		{
			mPluginRibbon = new PluginRibbon();
			mCommands = new List<Command>();
			mCustomToolBars = new List<CustomToolBar>();
			mCustomToolStripMenus = new List<RibbonMenuItem>();
			UserControl toolStrip = (UserControl)mRootEditor.WpfToolStrip;
			mMenuPanel = (StackPanel)toolStrip.FindName("MainPanel");
		}

		/// <summary>
		/// Get the ribbon control
		/// </summary>
		public IRibbon GetRibbon()
		{
			return mPluginRibbon;
		}

		/// <summary>
		/// Create a new menu in the menu bar.
		/// </summary>
		/// <param name="name">The name of the new menu</param>
		/// <returns>The root menu item that could be populated with sub menu's</returns>
		public IToolStripMenuItem CreateToolStripMenu(string name)
		{
			return CreateToolStripMenu(name, null);
		}

		/// <summary>
		/// Create a new menu in the menu bar.
		/// </summary>
		/// <param name="name">The name of the new menu</param>
		/// <param name="keyTip">The keytip to be used in Microsoft's keytip implementation</param>
		/// <returns>The root menu item that could be populated with sub menu's</returns>
		public IToolStripMenuItem CreateToolStripMenu(string name, string keyTip)
		{
			// Only the first child of the menu panel is checked; when it is not a UserControl no
			// menu is created and null is returned, so callers must handle null.
			System.Windows.UIElement element = mMenuPanel.Children[0];
			if (element is UserControl)
			{
				Menu mainMenu = (Menu)(element as UserControl).FindName("MainMenu");
				RibbonMenuItem r = new RibbonMenuItem()
				{
					Header = name,
					KeyTip = keyTip
				};
				mainMenu.Items.Add(r);
				// Kept so Dispose can take this item back out of the main menu.
				mCustomToolStripMenus.Add(r); //Used to clean up later
				return new PluginToolStripMenuItem(r);
			}
			return null;
		}

		/// <summary>
		/// Create a new toolbar in the app
		/// </summary>
		/// <param name="name">The name of the new toolbar</param>
		/// <returns>An object used to add controls to the toolbar</returns>
		public ICustomToolBar CreateCustomToolBar(string name)
		{
			CustomToolBar newToolBar = new CustomToolBar(name);
			ViewOpenPluginToolBarCommand cmd = new ViewOpenPluginToolBarCommand(name);
			// The style is looked up by resource key, so the toolbar picks it up only if a
			// "CloseableToolBar" resource is reachable from the menu panel.
			newToolBar.SetResourceReference(ContentControl.StyleProperty, "CloseableToolBar");
			newToolBar.SetDataContext(cmd);
			mCommands.Add(cmd);
			// Each toolbar's command goes into the shared MdiViewModel toolbar list; Dispose must
			// remove the same command objects or they stay after unload.
			MdiViewModel.ToolBars.Add(cmd);
			mMenuPanel.Children.Add(newToolBar);
			mCustomToolBars.Add(newToolBar);
			return new PluginToolBar(newToolBar);
		}

		/// <summary>
		/// Register a pane for use by the plugin
		/// </summary>
		/// <param name="name">The name of the pane</param>
		/// <param name="title">The title of the pane</param>
		/// <param name="content">The content of the pane</param>
		/// <returns>An object used to manage the dockable pane</returns>
		public IPluginPane RegisterDockablePane(string name, string title, System.Windows.Forms.Control content)
		{
			try
			{
				// Panes already unregistered are dropped first, so a name freed by Unregister can
				// be registered again as a new pane.
				mPluginPanes.RemoveAll(p => p.IsUnregistered);
				// Re-registering a live name swaps the title and content of the existing pane and
				// returns it instead of failing. This happens before the name is validated, so
				// this path never reaches the duplicate-name check.
				PluginPane unregisteredPane = mPluginPanes.Find(p => p.Name == name);
				if (unregisteredPane != null)
				{
					unregisteredPane.Replace(title, content);
					return unregisteredPane;
				}

				if (string.IsNullOrEmpty(name))
					throw new ArgumentNullException(nameof(name));

				// Any pane view with this name, including one owned by the host or another plugin,
				// blocks registration.
				if (mRootEditor.FindPaneView(name) != null)
					throw new ArgumentException(string.Format("A pane named '{0}' already exists.", name));

				PluginPane pane = new PluginPane(name, title, content, mRootEditor);
				try
				{
					pane.AttachToRestoredPane();
				}
				catch
				{
					pane.Unregister();
					throw;
				}
				mPluginPanes.Add(pane);
				return pane;
			}
			catch (Exception ex)
			{
				string message = string.Format("Failed to register plugin pane '{0}': {1}", name, ex.Message);
				mRootEditor.UA.ReportException(message);
				return null;
			}
		}

		/// <summary>
		/// Gets the parent window so that dialogs are display above the 
		/// application rather that behind it.
		/// </summary>
		/// <returns>The top level windows handle to be used as the dialogs parent.</returns>
		public System.Windows.Forms.Form GetParentForm()
		{
			return mRootEditor;
		}

		/// <summary>
		/// Cleanup any resources that have been used
		/// </summary>
		public void Dispose()
		{
			// Ribbon tabs are removed first; toolbars, commands, menus and panes follow.
			mPluginRibbon.Dispose();

            foreach (CustomToolBar t in mCustomToolBars)
			{
				mMenuPanel.Children.Remove(t);
			}
			foreach (Command cmd in mCommands)
			{
				MdiViewModel.ToolBars.Remove(cmd); //Remove toolbars added
			}
			mCommands.Clear();
			// The menu is found again from the first child at dispose time; if that child is no
			// longer a UserControl, the added menu items stay in place.
			System.Windows.UIElement element = mMenuPanel.Children[0];
			if (element is UserControl)
			{
				Menu mainMenu = (Menu)(element as UserControl).FindName("MainMenu");
				foreach (RibbonMenuItem r in mCustomToolStripMenus)
				{
					mainMenu.Items.Remove(r);
				}
			}
			mCustomToolBars.Clear();
			foreach (PluginPane pane in mPluginPanes)
				pane.Unregister();
			mPluginPanes.Clear();
			// Refreshes command state once everything the plugin added has been removed.
			CommandRouter.UpdateUI(CommandRouter.FindResponder());
		}
	}
}
