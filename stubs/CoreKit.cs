// Stand-in for the host application's core kit (TELTATRO.CoreKit): urls with the "plugins:" and
// "resources:" schemes, the registry (kept in one file), string lookups, branding and values.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace TELTATRO.CoreKit
{
    public enum UrlParseOptions { Default }

    public interface IUrl
    {
        bool IsRelative { get; }
        string ToFileSystemPath();
        Uri ToSystemUri();
        bool HasExtensionIn(params string[] extensions);
    }

    /// <summary>"plugins:" and "resources:" name the Plugins/ and Resources/ folders under the
    /// running program's base directory; any other string is a file path.</summary>
    public class Url : IUrl
    {
        static readonly Dictionary<string, string> Schemes = new Dictionary<string, string>
        {
            { "plugins:", "Plugins" }, { "resources:", "Resources" }
        };

        readonly string mText;

        public Url(string url) : this(url, UrlParseOptions.Default, UriKind.RelativeOrAbsolute) { }

        public Url(string url, UrlParseOptions options, UriKind kind)
        {
            mText = url;
        }

        string Scheme
        {
            get { return Schemes.Keys.FirstOrDefault(s => mText.StartsWith(s, StringComparison.OrdinalIgnoreCase)); }
        }

        public bool IsRelative
        {
            get { return Scheme == null && !Path.IsPathRooted(mText); }
        }

        public string ToFileSystemPath()
        {
            string scheme = Scheme;
            if (scheme == null)
                return Path.GetFullPath(mText);
            return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Schemes[scheme],
                mText.Substring(scheme.Length).TrimStart('/', '\\')));
        }

        public Uri ToSystemUri()
        {
            return new Uri(ToFileSystemPath());
        }

        public bool HasExtensionIn(params string[] extensions)
        {
            string extension = Path.GetExtension(mText);
            return extensions.Any(e => string.Equals(e, extension, StringComparison.OrdinalIgnoreCase));
        }
    }

    public class UrlEventArgs : EventArgs
    {
        public UrlEventArgs(IUrl url)
        {
            Url = url;
        }

        public IUrl Url { get; private set; }
    }

    public delegate void UrlEventHandler(object sender, UrlEventArgs e);

    /// <summary>The application's settings, kept as key/value lines in one file beside the program, so
    /// that a value set in one run is read in the next.</summary>
    public class Registry
    {
        public static readonly Registry Shared = new Registry(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "registry.txt"));

        readonly string mPath;

        public Registry(string path)
        {
            mPath = path;
        }

        Dictionary<string, string> Read()
        {
            var values = new Dictionary<string, string>();
            if (File.Exists(mPath))
                foreach (string line in File.ReadAllLines(mPath))
                {
                    int tab = line.IndexOf('\t');
                    if (tab > 0)
                        values[line.Substring(0, tab)] = line.Substring(tab + 1);
                }
            return values;
        }

        public string GetString(string key, string defaultValue)
        {
            string value;
            return Read().TryGetValue(key, out value) ? value : defaultValue;
        }

        public bool GetBool(string key, bool defaultValue)
        {
            bool value;
            return bool.TryParse(GetString(key, null), out value) ? value : defaultValue;
        }

        public void Set(string key, object value)
        {
            var values = Read();
            values[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
            File.WriteAllLines(mPath, values.Select(kv => kv.Key + "\t" + kv.Value));
        }
    }

    public class StringList : List<string> { }

    /// <summary>There is no string table: a lookup gives the text passed with the id.</summary>
    public abstract class StringManager
    {
        public static string Get(Type owner, int id, string s)
        {
            return s;
        }

        public static string Get(StringList langs, Type owner, int id, string s)
        {
            return s;
        }

        public static string GetSL(Type owner, int id, string s)
        {
            return s;
        }
    }

    public enum Brand { Flare, Contributor }

    public static class Branding
    {
        public static Brand Name { get; set; }
    }

    public static class FileExtensions
    {
        public const string FlareProject = ".flprj";
    }

    public enum Unit { Point }

    public class Value
    {
        public Value(float number, Unit unit)
        {
            NumberValue = number;
        }

        public float NumberValue { get; private set; }

        public static T GetEnumValue<T>(string text, T defaultValue, bool ignoreCase) where T : struct
        {
            T value;
            return Enum.TryParse(text, ignoreCase, out value) ? value : defaultValue;
        }
    }
}
