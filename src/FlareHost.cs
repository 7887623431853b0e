/*
 * Serves as the plugin host for the Flare product, with the same behaviour as the Contributor
 * host. Navigation, editor and compiler contexts are each created on first request and reused
 * after that. The name and company come from the shared Application object. Dispose releases the
 * contexts that were created, so later requests build new ones.
 */
using TELTATRO.AppKit;
using TELTATRO.PluginAPIKit;

namespace TELTATRO.PluginEngineKit
{
    public class FlareHost:LicensedHost, IHost
    {
        /// <summary>
        /// These caches stay null until their getters first run, and Dispose resets them to null.
        /// </summary>
        private EditorContext mEditorContext;
        private INavContext mNavContext;
        private CompilerContext mCompilerContext;

        public FlareHost()
        {
        }

        public INavContext GetNavContext()
        {
            return mNavContext ?? (mNavContext = new NavigationContext());
        }

        public IEditorContext GetEditorContext()
        {
            // Creating an EditorContext subscribes it to root-editor events, which stay attached
            // until Dispose on this host disposes it.
            return mEditorContext ?? (mEditorContext = new EditorContext());
        }

        public ICompilerContext GetCompilerContext()
        {
            return mCompilerContext ?? (mCompilerContext = new CompilerContext());
        }

        public string GetName()
        {
            return Application.Shared.Title;
        }

        public string GetCompany()
        {
            return Application.Shared.Company;
        }

        /// <summary>
        /// The cached contexts are disposed. After this, the next request for a context creates a
        /// new one.
        /// </summary>
        public void Dispose()
        {
            if (mEditorContext != null)
            {
                mEditorContext.Dispose();
                mEditorContext = null;
            }

            if (mNavContext != null)
            {
                mNavContext.Dispose();
                mNavContext = null;
            }

            if (mCompilerContext != null)
            {
                mCompilerContext.Dispose();
                mCompilerContext = null;
            }
        }
    }
}
