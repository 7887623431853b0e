/*
 * Implements a plugin that, once executed, subscribes to the host editor context's document-switch
 * event and prints the active document's source url to the console, at once and on every later
 * switch. Stop unsubscribes. Initialize must run before Execute, and Execute before Stop, because
 * each uses the field that the previous call set.
 */
using System;
using TELTATRO.PluginAPIKit;

namespace TELTATRO.SamplePlugin
{
    /// <summary>Reports the active document's source path whenever the document switches.</summary>
    public class SamplePlugin : IPlugin
    {
        IHost mHost;
        IEditorContext mEditorContext;

        public void Initialize(IHost host)
        {
            mHost = host;
        }

        public string GetName()
        {
            return "Sample Plugin";
        }

        public string GetDescription()
        {
            return "Reports the active document's source path when the document switches.";
        }

        public string GetVersion()
        {
            return "1.0";
        }

        public bool IsActivated { get; private set; }

        public void Execute()
        {
            mEditorContext = mHost.GetEditorContext();
            mEditorContext.DocumentSwitched += DocumentSwitched;
            IsActivated = true;
            // The handler is called directly so that the current document is reported without
            // waiting for a switch.
            DocumentSwitched(mEditorContext, EventArgs.Empty);
        }

        public void Stop()
        {
            mEditorContext.DocumentSwitched -= DocumentSwitched;
            IsActivated = false;
        }

        void DocumentSwitched(object sender, EventArgs e)
        {
            IDocument document = mEditorContext.GetActiveDocument();
            // A null active document prints "(none)" in place of a url.
            Console.WriteLine("Sample Plugin: active document " + (document == null ? "(none)" : document.GetSourceUrl()));
        }
    }
}
