/*
 * Serves as the plugin host for the Contributor product, handing out navigation, editor and
 * compiler contexts and reporting the application's title and company from the shared Application
 * object. Each context is created on its first request and the same instance is returned after
 * that. Dispose releases whichever contexts exist, so a later request builds a fresh one.
 */
using TELTATRO.AppKit;
using TELTATRO.PluginAPIKit;

namespace TELTATRO.PluginEngineKit
{
    public class ContributorHost:LicensedHost,IHost
    {
        /// <summary>
        /// These three caches stay null until their Get...Context method is first called. Dispose
        /// puts them back to null.
        /// </summary>
        private EditorContext mEditorContext;
        private INavContext mNavContext;
        private CompilerContext mCompilerContext;

        public ContributorHost()
        {
        }

        public INavContext GetNavContext()
        {
            // The ?? assignment creates the context only when the field is null, so repeated calls
            // share one NavigationContext until Dispose.
            return mNavContext ?? (mNavContext = new NavigationContext());
        }

        public IEditorContext GetEditorContext()
        {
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

        /// <summary>
        /// Gets the company.
        /// </summary>
        /// <returns></returns>
        public string GetCompany()
        {
            return Application.Shared.Company;
        }

        /// <summary>
        /// Cached contexts are disposed and set to null, so asking again after Dispose creates new
        /// ones.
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
