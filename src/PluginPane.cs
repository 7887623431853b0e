/*
 * Binds a WinForms control from a plugin to a dock pane in the editor. The control is wrapped in a
 * PluginPaneViewWrapper and registered with the editor; a dock Pane is found or created and
 * attached only when the pane is opened. Show opens the pane at once, or defers the open until the
 * dock layout has loaded. Hide and Unregister cancel a deferred open. Unregister also removes and
 * disposes the view, and after it Show throws. Replace swaps content and title in place.
 */
using System;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.WpfKit;

namespace TELTATRO.PluginEngineKit
{
	internal sealed class PluginPane : IPluginPane
	{
		const DockStyle DefaultDock = DockStyle.Right;
		const int DefaultWidth = 340;

		readonly Editor mEditor;
		readonly PluginPaneViewWrapper mView;
		string mTitle;
		/// <summary>
		/// Set while an open is deferred, so repeated Show calls queue only one callback. Hide
		/// clears it, and the queued callback then does nothing.
		/// </summary>
		bool mShowPending;

		internal PluginPane(string name, string title, Control content, Editor editor)
		{
			if (string.IsNullOrEmpty(name))
				throw new ArgumentNullException(nameof(name));
			if (content == null)
				throw new ArgumentNullException(nameof(content));

			mEditor = editor ?? throw new ArgumentNullException(nameof(editor));
			mView = new PluginPaneViewWrapper(name, content);
			SetTitle(title);
			mEditor.AddPaneView(mView);
		}

		internal string Name
		{
			get { return mView.Name; }
		}

		internal bool IsUnregistered { get; private set; }
		Pane Pane
		{
			get { return ((IPaneView)mView).Pane; }
		}

		bool IsWaitingForDockLayout
		{
			// Only a WPF dock that is not loaded counts as waiting; any other kind of dock is
			// opened at once.
			get { return mEditor.PaneDock is System.Windows.FrameworkElement dock && !dock.IsLoaded; }
		}

		public bool IsVisible
		{
			// True whenever a Pane is bound to the view, even if it is not in front.
			get { return Pane != null; }
		}

		internal void AttachToRestoredPane()
		{
			Pane pane = mEditor.PaneDock.FindPane(Name);
			// Only a restored plugin pane with no view yet is claimed, so a pane that already
			// shows a view is left alone.
			if (pane != null && pane.IsPluginPane && pane.View == null)
				Attach(pane);
		}

		internal void Replace(string title, Control content)
		{
			if (content == null)
				throw new ArgumentNullException(nameof(content));

			mView.SetContent(content);
			SetTitle(title);
			Pane pane = Pane;
			if (pane != null)
			{
				pane.Title = title;
				if (pane.PaneContainer is PaneContainer container)
					container.UpdatePaneTitle(pane);
			}
		}

		public void Show()
		{
			if (IsUnregistered)
				throw new ObjectDisposedException("PluginPane");
			if (IsWaitingForDockLayout)
			{
				if (!mShowPending)
				{
					mShowPending = true;
					AppKit.Application.Shared.InvokeAfterPaneDockLoaded(mEditor, new MethodInvoker(OpenIfPending));
				}
				return;
			}
			Open();
		}

		public void Hide()
		{
			mShowPending = false;
			Pane pane = Pane;
			if (pane == null)
				return;

			// Before the layout has loaded, the view is detached and the host disposed instead of
			// running the normal close.
			if (IsWaitingForDockLayout)
			{
				PaneContainer container = pane.PaneContainer as PaneContainer;
				pane.DetachView();
				container?.DisposeOfHost();
				mEditor.CloseUnclaimedPluginPanes();
				return;
			}

			if (pane.PaneDock == null)
				pane.PaneDock = mEditor.PaneDock;
			pane.PerformClose();
		}

		public void Unregister()
		{
			if (IsUnregistered)
				return;

			// Set before Hide so that a second call returns early.
			IsUnregistered = true;
			Hide();
			mEditor.RemovePaneView(mView);
			mView.ReleaseContent();
			mView.Dispose();
		}

		void OpenIfPending()
		{
			if (!mShowPending)
				return;
			mShowPending = false;

			try
			{
				Open();
			}
			catch (Exception ex)
			{
				mEditor.UA.ReportException(
					string.Format("Failed to open plugin pane '{0}': {1}", Name, ex.Message));
			}
		}

		void Open()
		{
			Pane pane = Pane;
			if (pane == null)
			{
				IPaneDock dock = mEditor.PaneDock;
				// An existing pane with this name is reused; otherwise a floating, unpinned pane
				// docked right at width 340 is installed.
				pane = dock.FindPane(Name) ?? dock.InstallPane(NewPane());
				Attach(pane);
			}
			pane.BringPaneToFront(true);
		}

		Pane NewPane()
		{
			return new Pane
			{
				Name = Name,
				Title = mTitle,
				PaneStyle = PaneStyle.Floater,
				PaneState = PaneState.Unpinned,
				Dock = DefaultDock,
				Width = DefaultWidth,
				IsPluginPane = true
			};
		}

		void Attach(Pane pane)
		{
			mEditor.LoadPaneView(pane);
			pane.Title = mTitle;
			pane.UpdatePaneContainer();
		}

		void SetTitle(string title)
		{
			mTitle = title;
			mEditor.PaneDock.RestoreTitleMap[Name] = title;
		}
	}
}
