/*
 * Maps a product name to a new host on each call. Only the exact, case-sensitive strings "Flare"
 * and "Contributor" are accepted. Any other value, including null, throws an Exception.
 */
using System;
using TELTATRO.PluginAPIKit;

namespace TELTATRO.PluginEngineKit
{
    internal static class HostFactory
    {
        private const string _FLARE = "Flare";
        private const string _CONTRIBUTOR = "Contributor";


        public static IHost CreateInstance(string product)
        {
            switch (product)
            {
                case _FLARE:
                    return new FlareHost();
                case _CONTRIBUTOR:
                    return new ContributorHost();
                default:
                    throw new Exception(S.Get(6, "Plugins for this product are not supported"));
            }
        }
    }
}
