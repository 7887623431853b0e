using System;
using System.IO;
using TELTATRO.PluginAPIKit;

namespace TELTATRO.PluginEngineKit.Tests
{
    /// <summary>Writes topic files for the editor to open.</summary>
    static class Topics
    {
        public static string Write(string xml)
        {
            string path = Path.Combine(Path.GetTempPath(), "topic-" + Guid.NewGuid().ToString("N") + ".htm");
            File.WriteAllText(path, xml);
            return path;
        }

        /// <summary>Opens the topic through a fresh host's editor context and gives the active document.</summary>
        public static IDocument Open(string path)
        {
            IEditorContext context = PluginFolder.Host().GetEditorContext();
            context.OpenDocument(path);
            return context.GetActiveDocument();
        }
    }
}
