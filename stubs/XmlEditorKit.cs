// Stand-in for the host application's XML editor (TELTATRO.XmlEditorKit): one editor per topic file,
// holding the file's XmlDocument in a box view, with save, close and the host actions that raise
// its events (save as, print, check in, reload the view, move the focus).
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlTextKit;

namespace TELTATRO.XmlEditorKit
{
    public enum PanelType { Panel1, Panel2 }

    public class XmlSplitEditorController
    {
        public bool ShouldReloadCodeEditor { get; set; }
    }

    /// <summary>The editor's active pane: the box view or the code editor has the focus.</summary>
    public class XmlEditorPane
    {
        public Control FocusedControl { get; private set; }

        public event EventHandler FocusedControlChanged;

        internal void Focus(Control control)
        {
            FocusedControl = control;
            FocusedControlChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public class XmlEditor : Editor
    {
        readonly TextBox mCodeEditor = new TextBox { Multiline = true };

        public XmlEditor(Editor rootEditor, IUrl url) : base(rootEditor)
        {
            CurrentUrl = url;
            Text = url == null ? "New" : Path.GetFileName(url.ToFileSystemPath());
            // The panel order read at open says which view is in front.
            IsSplitViewEditorActive = Registry.Shared.GetString("XmlEditor/UI/SE/Panel1", "Panel1") == "Panel2";
            CurrentView = new BoxView(this, ReadDocument());
            ActivePane = new XmlEditorPane();
            ActivePane.Focus(IsSplitViewEditorActive ? (Control)mCodeEditor : CurrentView);
        }

        XmlDocument ReadDocument()
        {
            var document = new XmlDocument();
            if (CurrentUrl != null)
                document.Load(CurrentUrl.ToFileSystemPath());
            return document;
        }

        public IUrl CurrentUrl { get; private set; }
        public BoxView CurrentView { get; private set; }
        public Layout CurrentLayout
        {
            get { return CurrentView.CurrentLayout; }
        }
        public new XmlEditorPane ActivePane { get; private set; }
        public bool IsSplitViewEditorActive { get; private set; }
        public object SplitEditorController { get; } = new XmlSplitEditorController();

        public event EventHandler OnSavedEvent;
        public event FileSystemEventHandler OnSavedAsEvent;
        public event CancelEventHandler OnSavingEvent;
        public event FileSystemEventHandler OnSavingAsEvent;
        public event EventHandler OnPrintingEvent;
        public event EventHandler OnCheckingIn;
        public event EventHandler CurrentViewReloaded;

        /// <summary>Runs the command on the view, on the UI thread.</summary>
        public void TryInvokeInMainThread(BoxView view, object sender, Command command)
        {
            if (view.InvokeRequired)
                view.Invoke(new MethodInvoker(() => command.Execute(view)));
            else
                command.Execute(view);
        }

        public bool Save()
        {
            var e = new CancelEventArgs();
            OnSavingEvent?.Invoke(this, e);
            if (e.Cancel)
                return false;
            Write(CurrentUrl.ToFileSystemPath());
            OnSavedEvent?.Invoke(this, EventArgs.Empty);
            return true;
        }

        void Write(string path)
        {
            CurrentLayout.WithinSave = true;
            try
            {
                CurrentView.ChangeTracker.WriteHeader(CurrentView.CurrentXmlDocument, null);
                CurrentView.CurrentXmlDocument.Save(path);
            }
            finally
            {
                CurrentLayout.WithinSave = false;
            }
        }

        /// <summary>Host action: saves the document under another path.</summary>
        public void SaveAs(string path)
        {
            path = Path.GetFullPath(path);
            var e = new FileSystemEventArgs(WatcherChangeTypes.Created, Path.GetDirectoryName(path), Path.GetFileName(path));
            OnSavingAsEvent?.Invoke(this, e);
            Write(path);
            CurrentUrl = new Url(path);
            OnSavedAsEvent?.Invoke(this, e);
        }

        /// <summary>Host action: prints the document.</summary>
        public void Print()
        {
            OnPrintingEvent?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Host action: checks the document in to source control.</summary>
        public void CheckIn()
        {
            OnCheckingIn?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Host action: replaces the view with a new one on the same document.</summary>
        public void ReloadView()
        {
            CurrentView = new BoxView(this, CurrentView.CurrentXmlDocument);
            CurrentViewReloaded?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Host action: moves the focus to the code editor or to the view.</summary>
        public void FocusCodeEditor(bool codeEditor)
        {
            IsSplitViewEditorActive = codeEditor;
            ActivePane.Focus(codeEditor ? (Control)mCodeEditor : CurrentView);
        }

        /// <summary>Closes the editor, which then leaves the root editor, unless a closing handler cancels.</summary>
        public new void Close()
        {
            var closing = new FormClosingEventArgs(CloseReason.UserClosing, false);
            OnFormClosing(closing);
            if (closing.Cancel)
                return;
            MainRootEditor.RemoveContainedEditor(this);
            OnFormClosed(new FormClosedEventArgs(CloseReason.UserClosing));
            Dispose();
        }
    }
}
