using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Linq;
using TELTATRO.CoreKit;
using TELTATRO.PluginAPIKit;
using TELTATRO.AppKit;
using Application = TELTATRO.AppKit.Application;

namespace TELTATRO.PluginEngineKit
{
	public partial class PluginDialogPage : Dialog
	{
		const string _ENABLE = "Enable";
		const string _DISABLE = "Disable";

		const string _GRIDNAMECOL = "PName";
		const string _GRIDDESCRIPTIONCOL = "PDescription";
		const string _GRIDVERSIONCOL = "PVersion";
		const string _GRIDENABLECOL = "PEnable";

		/// <summary>
		/// Each entry is cast to IPlugin when the grid is filled and on every click.
		/// </summary>
		IList<object> mPlugins = Application.Shared.Plugins;

		public PluginDialogPage()
		{
			InitializeComponent();
			mPluginGridView.CellContentClick += new DataGridViewCellEventHandler(mPluginGridView_CellContentClick);
			// The flag lives on the application, so the note stays shown when the dialog is
			// reopened after an earlier change.
			mLblRestart.Visible = Application.Shared.PluginNeedsRestart;
		}

		#region Localization
		public override void InitLocalizedStrings()
		{
			base.InitLocalizedStrings ();
			mLblRestart.Text = S.Get(1, "Note: You should restart application for changes to take full effect.");
			Text = S.Get(2, "PluginDialog");
			PVersion.HeaderText = S.Get(9, "Version");
			PDescription.HeaderText = S.Get(8, "Description");
			PName.HeaderText = S.Get(7, "Name");
		}
		#endregion

		#region Handle Dialog Events
		protected override void OnDialogInit(EventArgs e)
		{
			base.OnDialogInit(e);
			

			// Populate our plugin lists
			foreach (IPlugin plugin in mPlugins)
			{
				// Rows follow plugin order; clicks find the plugin again by the name cell rather
				// than by row index.
				int rowIndex = mPluginGridView.Rows.Add();
				var row = mPluginGridView.Rows[rowIndex];
				
				row.Cells[_GRIDNAMECOL].Value = plugin.GetName();
				row.Cells[_GRIDDESCRIPTIONCOL].Value = plugin.GetDescription();
				row.Cells[_GRIDVERSIONCOL].Value = plugin.GetVersion();
				// The button shows the action a click would perform, the opposite of the current
				// state.
				row.Cells[_GRIDENABLECOL].Value = plugin.IsActivated ? _DISABLE : _ENABLE;
			}
		}

		protected override void OnDialogActivated(EventArgs e)
		{
			base.OnDialogActivated (e);
		}

		protected override void OnDialogVisible(EventArgs e)
		{
			base.OnDialogVisible(e);
		}
		#endregion

		#region PluginDialogPage Events
		private void mPluginGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
		{
			var clickedColumn = e.ColumnIndex;
			var clickedRow = e.RowIndex;

			// Header clicks give RowIndex or ColumnIndex -1 and are ignored.
			if (clickedRow >= 0 && clickedColumn >= 0 && mPluginGridView.Columns[clickedColumn].Name == _GRIDENABLECOL)
			{
				string pluginName = mPluginGridView.Rows[clickedRow].Cells[_GRIDNAMECOL].Value.ToString();
				// Matches on name, so plugins sharing a name resolve to the first; First throws if
				// none match.
				var targetPlugin = (mPlugins.First(p => ((IPlugin)p).GetName() == pluginName) as IPlugin);
				bool prevActivatedState = targetPlugin.IsActivated;

				// Failures are reported inside Deactivate/TryActivate, so IsActivated is checked
				// again instead of trusting the call.
				if (prevActivatedState) 
				{
					// Activated so we need to disable it
					DeactivatePlugin(targetPlugin);

					// If the plugin is no longer activated, update row with the enable button cell..
					if (!targetPlugin.IsActivated)
					{
						// Update grid row with enable button cell..
						mPluginGridView.Rows[clickedRow].Cells[_GRIDENABLECOL].Value = _ENABLE;

						// Save enable state to registry..
						Registry.Shared.Set("Plugins/" + targetPlugin.GetName() + "/Activated", false);
					}
				}
				else
				{
					// Try to activate the targetPlugin..
					TryActivatePlugin(targetPlugin);
					
					// If the plugin is now activated, update row with the disable button cell..
					if (targetPlugin.IsActivated)
					{
						// Update grid row with disable button cell..
						mPluginGridView.Rows[clickedRow].Cells[_GRIDENABLECOL].Value = _DISABLE;

						// Save enable state to registry..
						Registry.Shared.Set("Plugins/" + targetPlugin.GetName() + "/Activated", true);
					}
				}

				// ..Otherwise, don't update the row..

				bool activatedStateChange = prevActivatedState != targetPlugin.IsActivated;

				// Registry and button are touched only when the state really flipped; a failed
				// toggle leaves both and the note unchanged.
				if (activatedStateChange)
				{
					// Since the activation state changed, we should show the restart warning text..
					Application.Shared.PluginNeedsRestart = true;
					mLblRestart.Visible = true;
				}


			}
		}
		#endregion

		#region Plugins internal management

		/// <summary>
		///		Calls activate on the plugin and handles the result, displaying an error message if necessary.
		/// </summary>
		bool TryActivatePlugin(IPlugin plugin)
		{
			// Activate plugin..
			try
			{
				// Any exception from Execute counts as failure; the caller still rechecks
				// IsActivated.
				ActivatePlugin(plugin);
			}
			catch (Exception e)
			{
				string message = string.Format(S.Get(10, "Failed to enable plugin: {0}"), e.Message);
				UA.ReportException(message);
				return false;
			}

			return true;
		}

		/// <summary>
		///		Calls the plugin activation method. Allows an exception to be thrown if there is a problem activating.
		/// </summary>
		void ActivatePlugin(IPlugin plugin)
		{
			plugin.Execute();
		}

		/// <summary>
		///		Calls the plugin unload method.
		/// </summary>
		void DeactivatePlugin(IPlugin plugin)
		{
			// Errors are reported but swallowed, so the caller sees failure only through
			// IsActivated staying true.
			try
			{
				plugin.Stop();
			}
			catch (Exception e)
			{
				string message = string.Format("Failed to disable plugin: {0}", e.Message);
				UA.ReportException(message);
			}
		}
		#endregion
	}


}
