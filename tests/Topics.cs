using System;
using System.IO;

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
    }
}
