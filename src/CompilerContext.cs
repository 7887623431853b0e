/*
 * Forwards the current Catapult project's compile start and completion events to this context's
 * own CompileStart and CompileComplete subscribers. The forwarding is set up only when the
 * branding is Flare. The constructor hooks the current project and the editor's FileOpened and
 * ProjectClosing events, so opening a Flare project file subscribes to that project and closing
 * one unsubscribes from it. Dispose removes the editor handlers and the current project's
 * handlers.
 */
using System;
using TELTATRO.PluginAPIKit;
using TELTATRO.AppKit;
using TELTATRO.CatapultProjectKit;

namespace TELTATRO.PluginEngineKit
{
	public class CompilerContext : ICompilerContext, IDisposable
	{
		Editor mRootEditor = Application.Shared.PrimaryEditor.MainRootEditor;

		/// <summary>
		/// Kept in fields so Dispose removes the same delegate instances that the constructor
		/// added.
		/// </summary>
		CoreKit.UrlEventHandler FileOpenedHandler;
		CoreKit.UrlEventHandler ProjectClosingHandler;

		public CompilerContext()
		{
			if (CoreKit.Branding.Name == CoreKit.Brand.Flare)
			{
				CatapultProject project = mRootEditor.GetCurrentProject() as CatapultProject;
				SetProject(project);

				// Attach to events for FileOpened/ProjectClosing handler for changing current project
				FileOpenedHandler = new CoreKit.UrlEventHandler(FileOpened);
				ProjectClosingHandler = new CoreKit.UrlEventHandler(ProjectClosing);
				mRootEditor.FileOpened += FileOpenedHandler;
				mRootEditor.ProjectClosing += ProjectClosingHandler;
			}
		}

		private void FileOpened(object sender, CoreKit.UrlEventArgs e)
		{
			// Opening any file other than a project file leaves the current subscriptions
			// unchanged.
			if (e.Url.HasExtensionIn(CoreKit.FileExtensions.FlareProject))
			{
				// Set new project after it opened so we can attach to it's compiler events
				var project = mRootEditor.GetCurrentProject() as CatapultProject;
				SetProject(project);
			}
		}

		private void ProjectClosing(object sender, CoreKit.UrlEventArgs e)
		{
			if (e.Url.HasExtensionIn(CoreKit.FileExtensions.FlareProject))
			{
				// The project is still current while it closes, so its compile handlers can be
				// removed here.
				var project = mRootEditor.GetCurrentProject() as CatapultProject;
				project.CompileStart -= Project_CompileStart;
				project.CompileComplete -= Project_CompileComplete;
			}
		}

		private void Project_CompileStart(object sender, EventArgs e)
		{
			// Invoke our event for our own observers
			CompileStart?.Invoke(this, e);
		}

		private void Project_CompileComplete(object sender, EventArgs e)
		{
			CompileComplete?.Invoke(this, e);
		}

		private void SetProject(CatapultProject project)
		{
			// The project is null when no project is open or the current one is not a
			// CatapultProject, since the as cast then gives null.
			if (project != null)
			{
				project.CompileStart += Project_CompileStart;
				project.CompileComplete += Project_CompileComplete;
			}
		}

		#region ICompilerContext
		public void Dispose()
		{
			mRootEditor.FileOpened -= FileOpenedHandler;
			mRootEditor.ProjectClosing -= ProjectClosingHandler;
			// The current project's compile events are released too.
			CatapultProject project = mRootEditor.GetCurrentProject() as CatapultProject;
			if (project != null)
			{
				project.CompileStart -= Project_CompileStart;
				project.CompileComplete -= Project_CompileComplete;
			}
		}
		#endregion

		#region ICompilerEvents
		/// <summary>
		/// Subscribers receive this context as the sender, not the project.
		/// </summary>
		public event EventHandler CompileStart;
		public event EventHandler CompileComplete;
		#endregion
	}
}
