// Stand-in for the licensing library (TELTATRO.LicensingKit, TELTATRO.PluginLicenseKit) and its
// activation server. It always refuses: nothing is ever activated and no key is made or read. A
// trial runs for TrialLength days from the first check of the product, kept in the registry.
using System;
using System.Globalization;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;

namespace TELTATRO.LicensingKit
{
    public interface IPluginLicenseContext
    {
        bool IsLicenseActivated();
        bool IsInTrial();
        bool Activate(string trailLimitation);
        bool Deactivate();
        DateTime ProductExpiration { get; }
        DateTime? MaintenanceExpiration { get; }
    }
}

namespace TELTATRO.PluginLicenseKit
{
    /// <summary>The values a plugin hands in to set up its licence.</summary>
    public interface IPluginLicenseConfiguration
    {
        string Version { get; }
        string RegistryRoot { get; }
        string Product { get; }
        string ProductTitle { get; }
        string ProductCode { get; }
        string Company { get; }
        int KeyVersion { get; }
        DateTime ReleaseDate { get; }
        bool TrialVersion { get; }
        int TrialLength { get; }
    }

    public interface IPluginLicenseHost
    {
        void InitializeLicenseController(IPluginLicenseConfiguration configuration);
    }

    public class PluginLicenseController
    {
        readonly string mFirstUseKey;
        readonly bool mTrialVersion;
        readonly int mTrialLength;

        public PluginLicenseController(Url publicKeySourceUrl, string version, string registryRoot, string product,
            string productTitle, string productCode, string company, int keyVersion, DateTime releaseDate,
            bool trialVersion, int trialLength, object owner)
        {
            mFirstUseKey = registryRoot + "/" + product + "/FirstUse";
            mTrialVersion = trialVersion;
            mTrialLength = trialLength;
        }

        public void CheckLicense()
        {
            if (Registry.Shared.GetString(mFirstUseKey, null) == null)
                Registry.Shared.Set(mFirstUseKey, DateTime.Now.ToString("o", CultureInfo.InvariantCulture));
        }

        DateTime FirstUse
        {
            get
            {
                DateTime firstUse;
                return DateTime.TryParse(Registry.Shared.GetString(mFirstUseKey, null), CultureInfo.InvariantCulture,
                    DateTimeStyles.RoundtripKind, out firstUse) ? firstUse : DateTime.Now;
            }
        }

        public bool IsActivated
        {
            get { return false; }
        }

        public bool InTrial
        {
            get { return mTrialVersion && (DateTime.Now - FirstUse).TotalDays < mTrialLength; }
        }

        public DateTime ProductExpiration
        {
            get { return mTrialVersion ? FirstUse.AddDays(mTrialLength) : DateTime.MinValue; }
        }

        public DateTime? MaintenanceExpiration
        {
            get { return null; }
        }

        public bool ActivatePlugin(string trialLimitation)
        {
            return false;
        }

        public bool Deactivate(UserAssistent ua)
        {
            return false;
        }
    }
}
