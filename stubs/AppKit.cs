// Stand-in for the host application (TELTATRO.AppKit): the application object, the root editor
// window with its contained editors and pane dock, dialogs, grids and command routing. It is a
// plain replacement that lets the engine's code run; it is not the application.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CoreKit;
using TELTATRO.WpfKit;
using TELTATRO.XmlEditorKit;

namespace TELTATRO.AppKit
{
    public class Application
    {
        public static readonly Application Shared = new Application();

        int mSuspendCount;

        public string Title { get; set; }
        public string Company { get; set; }
        public string RegistryRoot { get; set; }
        public Editor PrimaryEditor { get; set; }
        public IList<object> Plugins { get; set; } = new List<object>();
        public bool PluginNeedsRestart { get; set; }

        public bool IsUpdateSuspended
        {
            get { return mSuspendCount > 0; }
        }

        public void SuspendUpdate()
        {
            mSuspendCount++;
        }

        public void ResumeUpdate()
        {
            if (mSuspendCount > 0 && --mSuspendCount == 0)
                PrimaryEditor?.Refresh();
        }

        /// <summary>The stand-in's pane dock is always laid out, so the callback runs at once.</summary>
        public void InvokeAfterPaneDockLoaded(Editor editor, MethodInvoker callback)
        {
            callback();
        }
    }

    public class UserAssistent
    {
        public void ReportException(string message)
        {
            Console.Error.WriteLine(message);
        }
    }

    /// <summary>An editor window. The root editor holds the contained editors, the current
    /// project and the pane dock; a contained editor reaches them through MainRootEditor.</summary>
    public class Editor : Form
    {
        readonly List<Editor> mContainedEditors = new List<Editor>();
        readonly List<IPaneView> mPaneViews = new List<IPaneView>();
        Editor mActiveEditor;
        CatapultProject mCurrentProject;
        object mRibbon;
        object mWpfToolStrip;

        public Editor() : this(null) { }

        public Editor(Editor rootEditor)
        {
            MainRootEditor = rootEditor ?? this;
            UA = new UserAssistent();
            PaneDock = new PaneDock();
        }

        public Editor MainRootEditor { get; private set; }
        public UserAssistent UA { get; private set; }
        public IPaneDock PaneDock { get; private set; }
        public Pane ActivePane { get; private set; }

        public event UrlEventHandler FileOpened;
        public event UrlEventHandler ContainedEditorAdded;
        public event UrlEventHandler ProjectClosing;
        public event EventHandler ActivePaneChanged;
        public event EventHandler ActivePaneContainerChanged;

        public IEnumerable<Editor> ContainedEditors
        {
            get { return mContainedEditors.ToList(); }
        }

        /// <summary>Opens a project file as the current project, or a topic in an XmlEditor (the
        /// one already open for it is activated).</summary>
        public void Open(IUrl url)
        {
            if (url.HasExtensionIn(FileExtensions.FlareProject))
            {
                if (mCurrentProject != null)
                    CloseProject();
                mCurrentProject = new CatapultProject(url);
                FileOpened?.Invoke(this, new UrlEventArgs(url));
                return;
            }
            Editor editor = FindContainedEditorByDisplayUrl(url);
            if (editor == null)
            {
                editor = new XmlEditor(this, url);
                mContainedEditors.Add(editor);
                FileOpened?.Invoke(this, new UrlEventArgs(url));
                ContainedEditorAdded?.Invoke(this, new UrlEventArgs(url));
            }
            Activate(editor);
        }

        /// <summary>Host action: opens a new, unsaved topic, which has no url yet, and activates it.</summary>
        public Editor New()
        {
            var editor = new XmlEditor(this, null);
            mContainedEditors.Add(editor);
            Activate(editor);
            return editor;
        }

        /// <summary>Host action: makes the editor the active pane.</summary>
        public void Activate(Editor editor)
        {
            mActiveEditor = editor;
            ActivePane = new Pane { Name = editor.Text, View = editor };
            var container = new PaneContainer { SelectedPane = ActivePane };
            ActivePaneChanged?.Invoke(this, new PaneContainerEventArgs(container));
            ActivePaneContainerChanged?.Invoke(this, new PaneContainerEventArgs(container));
        }

        /// <summary>Takes a closed contained editor out of the root editor.</summary>
        public void RemoveContainedEditor(Editor editor)
        {
            mContainedEditors.Remove(editor);
            if (mActiveEditor == editor)
            {
                mActiveEditor = null;
                ActivePane = null;
            }
        }

        public Editor FindActiveEditor()
        {
            return mActiveEditor;
        }

        public Editor FindContainedEditorByDisplayUrl(IUrl url)
        {
            string path = url.ToFileSystemPath();
            return mContainedEditors.OfType<XmlEditor>().FirstOrDefault(e => e.CurrentUrl?.ToFileSystemPath() == path);
        }

        public object GetCurrentProject()
        {
            return mCurrentProject;
        }

        /// <summary>Host action: closes the current project.</summary>
        public void CloseProject()
        {
            if (mCurrentProject == null)
                return;
            ProjectClosing?.Invoke(this, new UrlEventArgs(mCurrentProject.Url));
            mCurrentProject = null;
        }

        public void CloseUnclaimedPluginPanes()
        {
            foreach (Pane pane in ((PaneDock)PaneDock).Panes.Where(p => p.IsPluginPane && p.View == null).ToList())
                pane.PerformClose();
        }

        public void AddPaneView(IPaneView view)
        {
            mPaneViews.Add(view);
        }

        public void RemovePaneView(IPaneView view)
        {
            mPaneViews.Remove(view);
        }

        public IPaneView FindPaneView(string name)
        {
            return mPaneViews.FirstOrDefault(v => v.Name == name);
        }

        /// <summary>Puts the pane view named like the pane into the pane.</summary>
        public void LoadPaneView(Pane pane)
        {
            IPaneView view = FindPaneView(pane.Name);
            if (view == null)
                return;
            pane.View = view;
            view.Pane = pane;
        }

        /// <summary>The ribbon the editor owns, made on first use so that no Mono path builds WPF.</summary>
        public object Ribbon
        {
            get { return mRibbon ?? (mRibbon = WpfHostParts.CreateRibbon()); }
        }

        public object WpfToolStrip
        {
            get { return mWpfToolStrip ?? (mWpfToolStrip = WpfHostParts.CreateToolStrip()); }
        }
    }

    public class Dialog : Form
    {
        public UserAssistent UA { get; } = new UserAssistent();

        public virtual void InitLocalizedStrings() { }

        protected virtual void OnDialogInit(EventArgs e) { }

        protected virtual void OnDialogActivated(EventArgs e) { }

        protected virtual void OnDialogVisible(EventArgs e) { }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            InitLocalizedStrings();
            OnDialogInit(e);
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            OnDialogActivated(e);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            OnDialogVisible(e);
        }
    }

    public class DataGridViewEx : DataGridView { }

    public class DataGridViewTextBoxColumnEx : DataGridViewTextBoxColumn
    {
        public int DeviceIndependentWidth
        {
            get { return Width; }
            set { Width = value; }
        }
    }

    public class DataGridViewButtonColumnEx : DataGridViewButtonColumn
    {
        public int DeviceIndependentWidth
        {
            get { return Width; }
            set { Width = value; }
        }
    }

    /// <summary>A pane of the dock; View is the pane view or editor it shows.</summary>
    public class Pane
    {
        public string Name { get; set; }
        public string Title { get; set; }
        public PaneStyle PaneStyle { get; set; }
        public PaneState PaneState { get; set; }
        public DockStyle Dock { get; set; }
        public int Width { get; set; }
        public bool IsPluginPane { get; set; }
        public object View { get; set; }
        public object PaneContainer { get; set; }
        public IPaneDock PaneDock { get; set; }

        public void DetachView()
        {
            if (View is IPaneView view)
                view.Pane = null;
            View = null;
        }

        public bool PerformClose()
        {
            DetachView();
            ((PaneDock)PaneDock)?.Panes.Remove(this);
            PaneDock = null;
            return true;
        }

        public void BringPaneToFront(bool activate)
        {
            (View as IPaneView)?.Focus();
        }

        public void UpdatePaneContainer()
        {
            if (PaneContainer is PaneContainer container)
                container.UpdatePaneTitle(this);
        }
    }

    public interface IPaneView
    {
        Pane Pane { get; set; }
        string Name { get; set; }
        bool Visible { get; set; }
        bool ContainsFocus { get; }
        bool PerformClose();
        bool Focus();
        void SelectPrimary();
        void UpdateUI();
        void Select(object argument);
    }

    public interface IKeyRouter
    {
        bool PostProcessCmdKey(ref Message msg, Keys keyData);
    }

    public interface IResponder
    {
        IResponder GetFirstResponder();
        IResponder GetNextResponder();
        void UpdateUI();
    }

    public interface IResponderController
    {
        bool OnCommand(CommandContext cc);
    }

    public class CommandContext { }

    /// <summary>A command of the host that runs on a target, such as a box view.</summary>
    public abstract class Command
    {
        public virtual void Execute(object target) { }
    }

    public static class CommandRouter
    {
        public static IResponder GetCurrentResponder(IResponder responder)
        {
            return responder;
        }

        /// <summary>The responder that holds the control, walking up the parent chain.</summary>
        public static IResponder FindResponder(Control control)
        {
            for (; control != null; control = control.Parent)
                if (control is IResponder responder)
                    return responder;
            return null;
        }

        public static IResponder FindResponder()
        {
            return FindResponder(Form.ActiveForm?.ActiveControl);
        }

        public static void UpdateUI(IResponder responder)
        {
            responder?.UpdateUI();
        }
    }
}
