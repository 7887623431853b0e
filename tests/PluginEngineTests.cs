/*
 * Tests PluginEngine's discovery and startup against plugin folders that PluginFolder compiles.
 * Constructing the engine fills Plugins: each public IPlugin class in a folder's DLL is
 * initialised with a host picked by product, while a DLL that is no assembly and a plugin whose
 * Initialize throws are left out. StartupActivatedPlugins then runs the plugins that the registry
 * marks as activated, reports failures on stderr and removes plugin panes that no plugin claims.
 */
using System;
using System.IO;
using System.Linq;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.PluginAPIKit;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TELTATRO.PluginEngineKit.Tests
{
    public class PluginEngineTests
    {
        static string NewId()
        {
            return "P" + Guid.NewGuid().ToString("N");
        }

        [Fact]
        public void DiscoversEveryPublicPluginAndSkipsWhatIsNoAssembly()
        {
            PluginFolder.Reset();
            string id = NewId();
            // One DLL holds two public plugins and an internal one; only the public two are
            // listed.
            PluginFolder.Add(id, PluginFolder.Plugin(id + "A"), PluginFolder.Plugin(id + "B"),
                "class Hidden : TELTATRO.PluginAPIKit.IPlugin { public void Initialize(TELTATRO.PluginAPIKit.IHost h) {} public string GetName() { return null; } public string GetDescription() { return null; } public string GetVersion() { return null; } public bool IsActivated { get { return false; } } public void Execute() {} public void Stop() {} }");
            Directory.CreateDirectory(Path.Combine(PluginFolder.Root, "Broken"));
            // A text file named as a DLL is skipped and does not stop discovery.
            File.WriteAllText(Path.Combine(PluginFolder.Root, "Broken", "Broken.dll"), "not an assembly");

            var engine = new PluginEngine();

            Assert.Equal(new[] { id + "A", id + "B" }, engine.Plugins.Cast<IPlugin>().Select(p => p.GetName()).OrderBy(n => n));
            // The static Host field that Initialize sets shows which host the engine passed.
            Assert.IsType<FlareHost>(engine.Plugins[0].GetType().GetField("Host").GetValue(null));
        }

        [Theory]
        [InlineData("Contributor", true)]
        [InlineData("flare", false)]
        public void PicksTheHostByProductAndAddsNothingForAnotherProduct(string product, bool supported)
        {
            PluginFolder.Reset(product);
            string id = NewId();
            PluginFolder.Add(id, PluginFolder.Plugin(id));

            var engine = new PluginEngine();

            // With the lower-case product name the engine adds no plugins; with the other name it
            // adds one and hands it the matching host.
            Assert.Equal(supported ? 1 : 0, engine.Plugins.Count);
            if (supported)
                Assert.IsType<ContributorHost>(engine.Plugins[0].GetType().GetField("Host").GetValue(null));
        }

        [Fact]
        public void APluginWhoseInitializeThrowsIsNotListed()
        {
            PluginFolder.Reset();
            string id = NewId();
            // Initialize throws before Host is set; the engine drops that plugin and still loads
            // the next folder.
            PluginFolder.Add(id, PluginFolder.Plugin(id, initialize: "throw new System.Exception();"));
            PluginFolder.Add(id + "Good", PluginFolder.Plugin(id + "Good"));

            var engine = new PluginEngine();

            Assert.Equal(new[] { id + "Good" }, engine.Plugins.Cast<IPlugin>().Select(p => p.GetName()));
        }

        [Fact]
        public void StartsActivatedPluginsReportsAFailureAndClosesUnclaimedPanes()
        {
            Editor editor = PluginFolder.Reset();
            string id = NewId();
            PluginFolder.Add(id + "A", PluginFolder.Plugin(id + "A", execute: "throw new System.Exception(\"boom\");"));
            PluginFolder.Add(id + "B", PluginFolder.Plugin(id + "B"));
            PluginFolder.Add(id + "C", PluginFolder.Plugin(id + "C"));
            // A and B are marked activated and C is not; A's Execute throws.
            Registry.Shared.Set("Plugins/" + id + "A/Activated", true);
            Registry.Shared.Set("Plugins/" + id + "B/Activated", true);
            // A plugin pane without a View is unclaimed and removed at startup; the one with a
            // View stays.
            editor.PaneDock.InstallPane(new Pane { Name = "Restored", IsPluginPane = true });
            editor.PaneDock.InstallPane(new Pane { Name = "Claimed", IsPluginPane = true, View = new object() });
            var engine = new PluginEngine();
            var error = new StringWriter();
            TextWriter stderr = Console.Error;
            Console.SetError(error);
            try
            {
                engine.StartupActivatedPlugins();
            }
            finally
            {
                Console.SetError(stderr);
            }

            var plugins = engine.Plugins.Cast<IPlugin>().ToDictionary(p => p.GetName());
            // A's failure is reported with its name and message, and B still starts after it.
            Assert.Contains("Failed to start plugin '" + id + "A': boom", error.ToString());
            Assert.True(plugins[id + "B"].IsActivated);
            Assert.False(plugins[id + "C"].IsActivated);
            Assert.Null(editor.PaneDock.FindPane("Restored"));
            Assert.NotNull(editor.PaneDock.FindPane("Claimed"));
        }
    }
}
