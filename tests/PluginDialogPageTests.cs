/*
 * Tests the plugin dialog page, whose grid lists each loaded plugin with its name, description,
 * version and an Enable or Disable button. Load compiles one plugin into an emptied plugins folder
 * and sets the engine's plugins on the application; the tests then click the button cell and check
 * the plugin's state, the registry flag under Plugins/name/Activated, the restart label and
 * Application.Shared.PluginNeedsRestart.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TELTATRO.CoreKit;
using TELTATRO.PluginAPIKit;
using Xunit;
using Application = TELTATRO.AppKit.Application;

namespace TELTATRO.PluginEngineKit.Tests
{
    public class PluginDialogPageTests
    {
        static IPlugin Load(string execute)
        {
            PluginFolder.Reset();
            // A random id keeps class and assembly names unique across tests.
            string id = "P" + Guid.NewGuid().ToString("N");
            PluginFolder.Add(id, PluginFolder.Plugin(id, execute: execute));
            Application.Shared.Plugins = new PluginEngine().Plugins;
            return (IPlugin)Application.Shared.Plugins[0];
        }

        static T Find<T>(Control parent) where T : Control
        {
            // A direct child of type T wins; otherwise each child's subtree is searched in order,
            // and null is returned if none matches.
            return parent.Controls.OfType<T>().FirstOrDefault() ?? parent.Controls.Cast<Control>().Select(Find<T>).FirstOrDefault(c => c != null);
        }

        static void ClickButtonCell(DataGridView grid)
        {
            // Invokes the grid's protected click handler for row 0's PEnable cell, raising
            // CellContentClick without a mouse.
            typeof(DataGridView).GetMethod("OnCellContentClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(grid, new object[] { new DataGridViewCellEventArgs(grid.Columns["PEnable"].Index, 0) });
        }

        [Fact]
        public void EnableAndDisableRunThePluginAndStoreTheFlag()
        {
            IPlugin plugin = Load("");
            string key = "Plugins/" + plugin.GetName() + "/Activated";
            using (var dialog = new PluginDialogPage())
            {
                dialog.Show();
                var grid = Find<DataGridView>(dialog);
                DataGridViewRow row = grid.Rows[0];
                Assert.Equal(new object[] { plugin.GetName(), plugin.GetName() + " plugin", "1.0", "Enable" }, row.Cells.Cast<DataGridViewCell>().Select(c => c.Value));
                Assert.False(Find<Label>(dialog).Visible);
                // .NET's grid raises a header click with row index -1 (Mono's does not), so the
                // handler gets it straight.
                typeof(PluginDialogPage).GetMethod("mPluginGridView_CellContentClick", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(dialog, new object[] { grid, new DataGridViewCellEventArgs(grid.Columns["PEnable"].Index, -1) });
                // A header click leaves the plugin inactive.
                Assert.False(plugin.IsActivated);

                ClickButtonCell(grid);

                // Enabling runs Execute, turns the button to Disable, stores true and shows the
                // restart label.
                Assert.True(plugin.IsActivated);
                Assert.Equal("Disable", row.Cells["PEnable"].Value);
                Assert.True(Registry.Shared.GetBool(key, false));
                Assert.True(Find<Label>(dialog).Visible);
                Assert.True(Application.Shared.PluginNeedsRestart);

                ClickButtonCell(grid);

                Assert.False(plugin.IsActivated);
                Assert.Equal("Enable", row.Cells["PEnable"].Value);
                // Disabling stops the plugin and writes the flag as false instead of deleting it,
                // so GetString reads "False".
                Assert.Equal("False", Registry.Shared.GetString(key, null));
            }
        }

        [Fact]
        public void AFailedEnableIsReportedAndChangesNothing()
        {
            // Execute throws, so enabling fails.
            IPlugin plugin = Load("throw new System.Exception(\"boom\");");
            var error = new StringWriter();
            TextWriter stderr = Console.Error;
            using (var dialog = new PluginDialogPage())
            {
                dialog.Show();
                var grid = Find<DataGridView>(dialog);
                // Stderr is redirected only around the click and restored in finally, so a failing
                // click cannot leave it redirected.
                Console.SetError(error);
                try
                {
                    ClickButtonCell(grid);
                }
                finally
                {
                    Console.SetError(stderr);
                }

                Assert.Contains("Failed to enable plugin: boom", error.ToString());
                Assert.Equal("Enable", grid.Rows[0].Cells["PEnable"].Value);
                // When Execute throws no registry entry is written, the button still says Enable,
                // and no restart is requested.
                Assert.Null(Registry.Shared.GetString("Plugins/" + plugin.GetName() + "/Activated", null));
                Assert.False(Find<Label>(dialog).Visible);
                Assert.False(Application.Shared.PluginNeedsRestart);
            }
        }
    }
}
