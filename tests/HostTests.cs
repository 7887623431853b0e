/*
 * Tests the IHost that the plugin engine hands to a plugin, got through PluginFolder.Host, which
 * resets the application for a product and loads one compiled plugin. They check the name and
 * company it reports, that its editor and compiler contexts are cached until Dispose, the licence
 * state before and after InitializeLicenseController, a trial measured from a first-use time kept
 * in the registry, and compile events relayed for the current project only and not under the other
 * brand. All tests share Application.Shared and Registry.Shared, so each begins with a reset
 * through PluginFolder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using TELTATRO.AppKit;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CoreKit;
using TELTATRO.PluginAPIKit;
using TELTATRO.PluginLicenseKit;
using Xunit;

namespace TELTATRO.PluginEngineKit.Tests
{
    public class HostTests
    {
        /// <summary>
        /// Licence settings for InitializeLicenseController; Product, TrialVersion and TrialLength
        /// are set per test and the rest are fixed.
        /// </summary>
        class Configuration : IPluginLicenseConfiguration
        {
            public string Version { get { return "1.0"; } }
            public string RegistryRoot { get { return "Flare"; } }
            public string Product { get; set; }
            public string ProductTitle { get { return "Test Plugin"; } }
            public string ProductCode { get { return "TP"; } }
            public string Company { get { return "TELTATRO"; } }
            public int KeyVersion { get { return 1; } }
            public DateTime ReleaseDate { get { return new DateTime(2026, 1, 1); } }
            public bool TrialVersion { get; set; }
            public int TrialLength { get; set; }
        }

        [Theory]
        [InlineData("Flare")]
        [InlineData("Contributor")]
        public void NamesTheApplicationAndKeepsItsContextsUntilDispose(string product)
        {
            IHost host = PluginFolder.Host(product);
            Editor editor = Application.Shared.PrimaryEditor;
            IEditorContext editorContext = host.GetEditorContext();
            ICompilerContext compilerContext = host.GetCompilerContext();
            int switched = 0;
            editorContext.DocumentSwitched += (s, e) => switched++;

            // GetName gives the product string passed in, and GetCompany the company that Reset
            // set on the application.
            Assert.Equal(product, host.GetName());
            Assert.Equal("TELTATRO", host.GetCompany());
            // While the host is live, repeated calls return the same context objects.
            Assert.Same(editorContext, host.GetEditorContext());
            Assert.Same(compilerContext, host.GetCompilerContext());

            // After Dispose the old editor context raises no DocumentSwitched when a document
            // opens, and the getters build new contexts.
            host.Dispose();
            editor.Open(new Url(Topics.Write("<html><body><p>a</p></body></html>")));

            Assert.Equal(0, switched);
            Assert.NotSame(editorContext, host.GetEditorContext());
            Assert.NotSame(compilerContext, host.GetCompilerContext());
        }

        [Fact]
        public void LicenceStateHasDefaultsBeforeInitialisationAndIsRefusedAfter()
        {
            IHost host = PluginFolder.Host();
            // Before InitializeLicenseController every query gives a default: not activated, not
            // in trial, Activate and Deactivate refused, no expiry limit (MaxValue) and no
            // maintenance expiry.
            Assert.False(host.IsLicenseActivated());
            Assert.False(host.IsInTrial());
            Assert.False(host.Activate(null));
            Assert.False(host.Deactivate());
            Assert.Equal(DateTime.MaxValue, host.ProductExpiration);
            Assert.Null(host.MaintenanceExpiration);

            host.InitializeLicenseController(new Configuration { Product = "Full" });

            Assert.False(host.IsLicenseActivated());
            Assert.False(host.IsInTrial());
            Assert.False(host.Activate("trial"));
            Assert.False(host.Deactivate());
            // Initialised with no stored activation, the expiry drops to MinValue and activating
            // with a key is still refused.
            Assert.Equal(DateTime.MinValue, host.ProductExpiration);
            Assert.Null(host.MaintenanceExpiration);
        }

        [Theory]
        [InlineData(0, true)]
        [InlineData(31, false)]
        public void ATrialLastsItsLengthFromTheFirstCheck(int daysAgo, bool inTrial)
        {
            IHost host = PluginFolder.Host();
            DateTime firstUse = DateTime.Now.AddDays(-daysAgo);
            // A first use is stored only for a past date; with 0 days nothing is stored, and the
            // expiry asserted below is then measured from now.
            if (daysAgo > 0)
                Registry.Shared.Set("Flare/Trial/FirstUse", firstUse.ToString("o", CultureInfo.InvariantCulture));

            host.InitializeLicenseController(new Configuration { Product = "Trial", TrialVersion = true, TrialLength = 30 });

            // With TrialLength 30, a first use 0 days ago is inside the trial and 31 days ago is
            // past it; the expiry is first use plus 30 days, give or take a minute.
            Assert.Equal(inTrial, host.IsInTrial());
            Assert.False(host.IsLicenseActivated());
            Assert.InRange(host.ProductExpiration, firstUse.AddDays(30).AddMinutes(-1), firstUse.AddDays(30).AddMinutes(1));
        }

        [Fact]
        public void RelaysCompileEventsOfTheCurrentProject()
        {
            IHost host = PluginFolder.Host();
            Editor editor = Application.Shared.PrimaryEditor;
            editor.Open(new Url("First.flprj"));
            ICompilerContext context = host.GetCompilerContext();
            var events = new List<string>();
            // Handlers record whether the sender is the context itself and not the project.
            context.CompileStart += (s, e) => events.Add("start " + (s == context));
            context.CompileComplete += (s, e) => events.Add("complete " + (s == context));

            var first = (CatapultProject)editor.GetCurrentProject();
            first.Compile();
            Assert.Equal(new[] { "start True", "complete True" }, events);

            // The current project switches to the second; the two compiles below add exactly one
            // start and one complete, for four in all.
            editor.Open(new Url(Topics.Write("<html><body><p>a</p></body></html>")));
            editor.Open(new Url("Second.flprj"));
            var second = (CatapultProject)editor.GetCurrentProject();
            first.Compile();
            second.Compile();
            Assert.Equal(4, events.Count);

            // Once the project is closed, compiling it relays nothing.
            editor.CloseProject();
            second.Compile();
            Assert.Equal(4, events.Count);
        }

        [Fact]
        public void RaisesNoCompileEventsUnderAnotherBrand()
        {
            IHost host = PluginFolder.Host("Contributor");
            Editor editor = Application.Shared.PrimaryEditor;
            editor.Open(new Url("First.flprj"));
            int events = 0;
            host.GetCompilerContext().CompileStart += (s, e) => events++;
            // Under this brand, compiling the current project raises no CompileStart.
            editor.Open(new Url("Second.flprj"));

            ((CatapultProject)editor.GetCurrentProject()).Compile();

            Assert.Equal(0, events);
        }
    }
}
