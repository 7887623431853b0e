/*
 * Static shortcuts that pass typeof(S) to StringManager, so every string lookup is keyed by this
 * class together with the given id and string.
 */
using TELTATRO.CoreKit;

namespace TELTATRO.PluginEngineKit
{
	internal abstract class S : StringManager
	{
		public static string Get (int id, string s)
		{
			return Get (typeof (S), id, s);
		}


		public static string Get (StringList langs, int id, string s)
		{
			return StringManager.Get (langs, typeof (S), id, s);
		}


		public static string GetSL (int id, string s)
		{
			return GetSL (typeof (S), id, s);
		}

	}
}
