/*
 * Abstract base that owns a plugin license controller. InitializeLicenseController builds the
 * controller from a configuration and a public key resource, then checks the license; the other
 * members forward to that controller. Before initialization, each query returns a neutral default:
 * false for the checks and the activation calls, DateTime.MaxValue for product expiration and null
 * for maintenance expiration.
 */
using System;
using TELTATRO.CoreKit;
using TELTATRO.LicensingKit;
using TELTATRO.PluginLicenseKit;
using TELTATRO.AppKit;

namespace TELTATRO.PluginEngineKit
{
    public abstract class LicensedHost : IPluginLicenseHost, IPluginLicenseContext
    {
        protected PluginLicenseController mLicenseController;
        
        public void InitializeLicenseController( IPluginLicenseConfiguration configuration )
        {
            // Set licensing context
            Url publicKeySourceUrl = new Url( "resources:Activation/Public.xml" );
            // Configuration values are passed positionally, with null as the final argument.
            // Calling this again replaces the controller and checks the license again.
            mLicenseController = new PluginLicenseController( publicKeySourceUrl, configuration.Version,
                                    configuration.RegistryRoot, configuration.Product, configuration.ProductTitle,
                                    configuration.ProductCode, configuration.Company, configuration.KeyVersion,
                                    configuration.ReleaseDate, configuration.TrialVersion,
                                    configuration.TrialLength, null );
            mLicenseController.CheckLicense();
        }
        
        public bool IsLicenseActivated()
        {
            if(mLicenseController == null)
            {
                return false;
            }

            return mLicenseController.IsActivated;
        }
        
        public bool IsInTrial()
        {
            if(mLicenseController == null)
            {
                return false;
            }

            return mLicenseController.InTrial;
        }
        
        public bool Activate( string trailLimitation )
        {
            if(mLicenseController == null)
            {
                return false;
            }

            // The argument is passed unchanged to ActivatePlugin.
            return mLicenseController.ActivatePlugin( trailLimitation );
        }
        
        public bool Deactivate()
        {
            if(mLicenseController == null)
            {
                return false;
            }

            // Each call hands a new UserAssistent instance to Deactivate.
            return mLicenseController.Deactivate( new UserAssistent() );
        }
        
        public DateTime ProductExpiration
        {
            get
            {
                if(mLicenseController == null)
                {
                    return DateTime.MaxValue;
                }

                return mLicenseController.ProductExpiration;
            }
        }
        
        public DateTime? MaintenanceExpiration
        {
            get
            {
                // The null-conditional access gives null when no controller exists.
                DateTime? expirationDateTime = mLicenseController?.MaintenanceExpiration;
                return expirationDateTime;
            }
        }
    }
}
