/*
 * Fills the shared Application object from the command line and makes the new editor the primary
 * one. It then puts the engine's plugin list on the application before the activated plugins
 * start, and ends in the Windows Forms message loop on that editor.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.PluginEngineKit;
using Application = TELTATRO.AppKit.Application;

namespace TELTATRO.ExampleHost
{
    /// <summary>Does the application's part: sets up the stand-in application, opens the topics,
    /// starts the plugin engine and shows the root editor, whose menu opens the Plugins dialog.</summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // With no arguments the product is "Flare". For example, the arguments "Foo a.htm"
            // give the product Foo and open a.htm.
            string product = args.Length > 0 ? args[0] : "Flare";
            var editor = new Editor { Text = product, Width = 640, Height = 400 };
            Application.Shared.Title = product;
            Application.Shared.Company = "TELTATRO";
            Application.Shared.RegistryRoot = product;
            Application.Shared.PrimaryEditor = editor;
            Brand brand;
            // Branding.Name changes only when TryParse accepts the product as a Brand; otherwise
            // it keeps its prior value.
            if (Enum.TryParse(product, out brand))
                Branding.Name = brand;

            // Every argument after the product name goes to editor.Open as a url, in order, before
            // any plugin is started.
            foreach (string topic in args.Skip(1))
                editor.Open(new Url(topic));

            var engine = new PluginEngine();
            // This is set before StartupActivatedPlugins, so the list is already on the
            // application when plugins start.
            Application.Shared.Plugins = engine.Plugins;
            engine.StartupActivatedPlugins();

            var menu = new MenuStrip();
            menu.Items.Add("Plugins…", null, (s, e) =>
            {
                // The dialog is modal to the editor, and the using block disposes of it once
                // ShowDialog returns.
                using (var dialog = new PluginDialogPage())
                    dialog.ShowDialog(editor);
            });
            editor.MainMenuStrip = menu;
            // MainMenuStrip only marks the strip as the form's main menu; the strip must also be
            // in Controls to be shown.
            editor.Controls.Add(menu);
            // This blocks until the editor window closes.
            System.Windows.Forms.Application.Run(editor);
        }
    }
}
