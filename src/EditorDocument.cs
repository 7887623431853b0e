/*
 * Exposes an XML editor and its current box view to plugins as a document. Editor and view events
 * are re-raised as this object's events, and calls for text, XML, selection, cursor, stylesheets
 * and node edits are routed to the view. Handler delegates are created once in the constructor and
 * reused when the editor reloads its current view; a reload replaces the view and selection and
 * attaches the view delegates to the new view. CleanUp detaches them from the editor and from the
 * view current at that time. StartOperation and EndOperation bracket a batch that collects raw
 * XmlDocument node events into one view operation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.XmlKit;
using System.Xml;
using TELTATRO.PluginAPIKit;
using System.Windows.Forms;
using TELTATRO.XmlEditorKit;
using System.ComponentModel;
using TELTATRO.XmlTextKit;

namespace TELTATRO.PluginEngineKit
{
    /// <summary>
    /// Holds the editor, its current view and a selection bound to that view. mBoxView can be null
    /// when the editor has no current view at construction; the property getters and CleanUp check
    /// for that.
    /// </summary>
    public class EditorDocument : IDocument
    {
        #region Private Properties
        
        XmlEditor mXmlEditor;
        /// <summary>
        /// Replaced on each CurrentViewReloaded; view subscriptions, edits, selection and text
        /// calls all go through whichever view it holds at the time.
        /// </summary>
        BoxView mBoxView;
        /// <summary>
        /// Rebuilt from mBoxView in the constructor and on each reload, so it follows the view that
        /// is current.
        /// </summary>
        EditorSelection mSelection;
        /// <summary>
        /// Cached value that CurrentEditorView returns when no XmlEditor can be found through the
        /// application; it holds the enum's default until first assigned.
        /// </summary>
        EditorView mCurrentEditorView;
        /// <summary>
        /// Non-null only between StartOperation and EndOperation. It also acts as the flag that
        /// stops StartOperation from opening a second batch and that gates recording in
        /// CurrentDocumentChanged.
        /// </summary>
        Operation mOperation;
        #endregion

        #region EventHandlers
        
        /// <summary>
        /// Each delegate is created once in the constructor and reused by the reload handler and
        /// CleanUp, so every subscribe and unsubscribe uses the same instance.
        /// </summary>
        EventHandler mContentChangedHandler;
        FormClosingEventHandler mFormClosingHandler;
        FormClosedEventHandler mFormClosedHandler;
        EventHandler mEditorSavedHandler;
        FileSystemEventHandler mEditorSavedAsHandler;
        CancelEventHandler mEditorSavingHandler;
        FileSystemEventHandler mEditorSavingAsHandler;
        EventHandler mMouseHoverHandler;
        PreviewKeyDownEventHandler mPreviewKeyDownHandler;
        KeyEventHandler mKeyDownHandler;
        KeyEventHandler mKeyUpHandler;
        MouseEventHandler mMouseClickHandler;
        MouseEventHandler mMouseDoubleClickHandler;
        MouseEventHandler mMouseMoveHandler;
        EventHandler mPrintingHandler;
        EventHandler mEnableLocksChangedHandler;
        EventHandler mShowLocksChangedHandler;
        EventHandler mShowChangesChangedHandler;
        EventHandler mCheckingInHandler;
        EventHandler mCurrentEditorViewChangedHandler;
        EventHandler mCurrentViewReloadedHandler;
        #endregion
        
        #region Public Events
        
        /// <summary>
        /// Subscribers receive this EditorDocument as sender, together with the event args object
        /// the editor or view raised, passed on unchanged.
        /// </summary>
        public event EventHandler ContentChanged;
        public event FormClosingEventHandler Closing;
        public event FormClosedEventHandler Closed;
        public event EventHandler Saved;
        public event FileSystemEventHandler SavedAs;
        public event CancelEventHandler Saving;
        public event FileSystemEventHandler SavingAs;
        public event EventHandler MouseHover;
        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;
        public event PreviewKeyDownEventHandler PreviewKeyDown;
        public event MouseEventHandler MouseClick;
        public event MouseEventHandler MouseDoubleClick;
        public event MouseEventHandler MouseMove;
        public event EventHandler Printing;
        public event EventHandler EnableLocksChanged;
        public event EventHandler ShowLocksChanged;
        public event EventHandler ShowChangesChanged;
        public event EventHandler CheckingIn;
        public event EventHandler CurrentEditorViewChanged;
        
        #endregion
        
        #region Public Constructors
        
        /// <summary>
        /// Takes the editor's current view at construction and builds the selection for it. If
        /// there is no view, only the editor-level events are wired here. The reload subscription
        /// is made last, once every handler field it will attach has been created.
        /// </summary>
        public EditorDocument(XmlEditor editor)
        {
            mXmlEditor = editor;
            mBoxView = mXmlEditor.CurrentView;
            mSelection = new EditorSelection(mBoxView);

            mFormClosedHandler = new FormClosedEventHandler(mXmlEditor_FormClosed);
            mXmlEditor.FormClosed += mFormClosedHandler;
            mEditorSavedHandler = new EventHandler(Editor_OnSavedEvent);
            mXmlEditor.OnSavedEvent += mEditorSavedHandler;
            mEditorSavedAsHandler = new FileSystemEventHandler(Editor_OnSavedAsEvent);
            mXmlEditor.OnSavedAsEvent += mEditorSavedAsHandler;
            mEditorSavingHandler = new CancelEventHandler(mXmlEditor_OnSavingEvent);
            mXmlEditor.OnSavingEvent += mEditorSavingHandler;
            mEditorSavingAsHandler = new FileSystemEventHandler(Editor_OnSavingAsEvent);
            mXmlEditor.OnSavingAsEvent += mEditorSavingAsHandler;
            mFormClosingHandler = new FormClosingEventHandler(Editor_FormClosing);
            mXmlEditor.FormClosing += mFormClosingHandler;
            mPrintingHandler = new EventHandler(mXmlEditor_OnPrintingEvent);
            mXmlEditor.OnPrintingEvent += mPrintingHandler;
            mCheckingInHandler = new EventHandler(SourceControlProvider_OnCheckingInEvent);
            mXmlEditor.OnCheckingIn += mCheckingInHandler;
            mCurrentEditorViewChangedHandler = new EventHandler(ActivePane_FocusedControlChanged);
            // Focus changes inside the pane that is active at construction drive
            // CurrentEditorViewChanged.
            mXmlEditor.ActivePane.FocusedControlChanged += mCurrentEditorViewChangedHandler;
            
            // The view handlers are made even with no view at this point, so that a later reload
            // attaches them.
            mContentChangedHandler = new EventHandler(mCurrentView_ContentChanged);
            mMouseClickHandler = new MouseEventHandler(mCurrentView_MouseClick);
            mMouseDoubleClickHandler = new MouseEventHandler(mCurrentView_MouseDoubleClick);
            mPreviewKeyDownHandler = new PreviewKeyDownEventHandler(mCurrentView_PreviewKeyDown);
            mKeyDownHandler = new KeyEventHandler(mCurrentView_KeyDown);
            mKeyUpHandler = new KeyEventHandler(mCurrentView_KeyUp);
            mMouseHoverHandler = new EventHandler(mCurrentView_MouseHover);
            mMouseMoveHandler = new MouseEventHandler(mCurrentView_MouseMove);
            mEnableLocksChangedHandler = new EventHandler(mBoxView_EnableLocksChanged);
            mShowLocksChangedHandler = new EventHandler(mBoxView_ShowLocksChanged);
            mShowChangesChangedHandler = new EventHandler(Settings_ShowChangesChanged);
            if (mBoxView != null)
            {
                mBoxView.ContentChanged += mContentChangedHandler;
                mBoxView.BoxViewMouseDown += mMouseClickHandler;
                mBoxView.MouseDoubleClick += mMouseDoubleClickHandler;
                mBoxView.PreviewKeyDown += mPreviewKeyDownHandler;
                // Key presses come from the view's ProcessKeyCmd and ProcessKeyUp events, and
                // MouseClick is raised from BoxViewMouseDown rather than from a click event.
                mBoxView.ProcessKeyCmd += mKeyDownHandler;
                mBoxView.ProcessKeyUp += mKeyUpHandler;
                mBoxView.MouseHover += mMouseHoverHandler;
                mBoxView.MouseMove += mMouseMoveHandler;            
                mBoxView.Settings.EnableLocksChanged += mEnableLocksChangedHandler;
                mBoxView.Settings.ShowLocksChanged += mShowLocksChangedHandler;
                // ShowChanges belongs to the layout's settings, not the view's, so this
                // subscription goes through CurrentLayout.
                mBoxView.CurrentLayout.Settings.ShowChangesChanged += mShowChangesChangedHandler;
            }

            mCurrentViewReloadedHandler = new EventHandler(mXmlEditor_CurrentViewReloaded);
            mXmlEditor.CurrentViewReloaded += mCurrentViewReloadedHandler;
        }
        
        #endregion

        #region CurrentViewReloaded

        /// <summary>
        /// Switches to the editor's new current view: it rebuilds the selection, attaches every
        /// view delegate to that view, then calls Update on it. The new view is dereferenced
        /// without a null check, so this relies on the editor having a view when it raises the
        /// event.
        /// </summary>
        void mXmlEditor_CurrentViewReloaded(object sender, EventArgs e)
        {
            mBoxView = mXmlEditor.CurrentView;
            mSelection = new EditorSelection(mBoxView);

            mBoxView.ContentChanged += mContentChangedHandler;
            mBoxView.BoxViewMouseDown += mMouseClickHandler;
            mBoxView.MouseDoubleClick += mMouseDoubleClickHandler;
            mBoxView.PreviewKeyDown += mPreviewKeyDownHandler;
            mBoxView.ProcessKeyCmd += mKeyDownHandler;
            mBoxView.ProcessKeyUp += mKeyUpHandler;
            mBoxView.MouseHover += mMouseHoverHandler;
            mBoxView.MouseMove += mMouseMoveHandler;
            mBoxView.Settings.EnableLocksChanged += mEnableLocksChangedHandler;
            mBoxView.Settings.ShowLocksChanged += mShowLocksChangedHandler;
            mBoxView.CurrentLayout.Settings.ShowChangesChanged += mShowChangesChangedHandler;

            mBoxView.Update();
        }

        #endregion

        #region Public Methods
        
        /// <summary>
        /// Detaches every stored delegate from the editor and from the view that is current now.
        /// Handlers attached to views replaced by earlier reloads stay attached.
        /// </summary>
        public void CleanUp()
        {
            // Editor-level delegates are removed before the null check, so the early return for a
            // missing view still leaves the editor with none of them.
            mXmlEditor.CurrentViewReloaded -= mCurrentViewReloadedHandler;
            mXmlEditor.FormClosed -= mFormClosedHandler;
            mXmlEditor.OnSavedEvent -= mEditorSavedHandler;
            mXmlEditor.OnSavedAsEvent -= mEditorSavedAsHandler;
            mXmlEditor.OnSavingEvent -= mEditorSavingHandler;
            mXmlEditor.OnSavingAsEvent -= mEditorSavingAsHandler;
            mXmlEditor.FormClosing -= mFormClosingHandler;
            mXmlEditor.OnPrintingEvent -= mPrintingHandler;
            mXmlEditor.OnCheckingIn -= mCheckingInHandler;
            mXmlEditor.ActivePane.FocusedControlChanged -= mCurrentEditorViewChangedHandler;
            
            if (mBoxView == null)
            {
                return;
            }
            mBoxView.ContentChanged -= mContentChangedHandler;
            mBoxView.BoxViewMouseDown -= mMouseClickHandler;
            mBoxView.MouseDoubleClick -= mMouseDoubleClickHandler;
            mBoxView.PreviewKeyDown -= mPreviewKeyDownHandler;
            mBoxView.ProcessKeyCmd -= mKeyDownHandler;
            mBoxView.ProcessKeyUp -= mKeyUpHandler;
            mBoxView.MouseHover -= mMouseHoverHandler;
            mBoxView.MouseMove -= mMouseMoveHandler;            
            mBoxView.Settings.EnableLocksChanged -= mEnableLocksChangedHandler;
            mBoxView.Settings.ShowLocksChanged -= mShowLocksChangedHandler;
            mBoxView.CurrentLayout.Settings.ShowChangesChanged -= mShowChangesChangedHandler;
        }
        
        #endregion
        
        #region Event Handlers
        
        /// <summary>
        /// Handlers in this region share one pattern. They skip when nobody has subscribed, call
        /// subscribers with this document as sender, and discard any exception thrown, so it does
        /// not reach the editor or view raising the event. A throwing subscriber also keeps later
        /// subscribers in the invocation list from running.
        /// </summary>
        void Editor_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (Closing != null)
            {
                try
                {
                    // The FormClosingEventArgs is passed through, so a subscriber can set Cancel
                    // on it to stop the editor form from closing.
                    Closing(this, e);
                }
                catch
                {
                }
            }
        }
        
        void Editor_OnSavedEvent(object sender, EventArgs e)
        {
            if (Saved != null)
            {
                try
                {
                    Saved(this, e);
                }
                catch
                {
                }
            }
        }
        
        void Editor_OnSavedAsEvent(object sender, FileSystemEventArgs e)
        {
            if (SavedAs != null)
            {
                try
                {
                    SavedAs(this, e);
                }
                catch
                {
                }
            }
        }
        
        void mXmlEditor_OnSavingEvent(object sender, CancelEventArgs e)
        {
            if (Saving != null)
            {
                try
                {
                    // The editor's CancelEventArgs object is forwarded as is, so a subscriber that
                    // sets Cancel changes the same object the editor checks after raising.
                    Saving(this, e);
                }
                catch
                {
                }
            }
        }
        
        void Editor_OnSavingAsEvent(object sender, FileSystemEventArgs e)
        {
            if (SavingAs != null)
            {
                try
                {
                    SavingAs(this, e);
                }
                catch
                {
                }
            }
        }
        
        void mCurrentView_ContentChanged(object sender, EventArgs e)
        {
            if (ContentChanged != null)
            {
                try
                {
                    ContentChanged(this, e);
                }
                catch
                {
                }
            }
        }
        
        void mCurrentView_MouseClick(object sender, MouseEventArgs e)
        {
            if (MouseClick != null)
            {
                try
                {
                    MouseClick(this, e);
                }
                catch
                {
                }
            }
        }
        
        void mCurrentView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (MouseDoubleClick != null)
            {
                try
                {
                    MouseDoubleClick(this, e);
                }
                catch
                {
                }
            }
        }

        void mCurrentView_MouseMove(object sender, MouseEventArgs e)
        {
            if (MouseMove != null)
            {
                try
                {
                    MouseMove(this, e);
                }
                catch
                {
                }                
            }
        }

        void mCurrentView_MouseHover(object sender, EventArgs e)
        {
            if (MouseHover != null)
            {
                try
                {
                    MouseHover(this, e);
                }
                catch
                {
                }                
            }
        }

        void mCurrentView_KeyDown(object sender, KeyEventArgs e)
        {
            if (KeyDown != null)
            {
                try
                {
                    // KeyEventArgs is the view's own object, so setting Handled or
                    // SuppressKeyPress in a subscriber changes what the view sees afterwards.
                    KeyDown(this, e);
                }
                catch
                {
                }
            }
        }

        void mCurrentView_KeyUp(object sender, KeyEventArgs e)
        {
            if (KeyUp != null)
            {
                try
                {
                    KeyUp(this, e);
                }
                catch
                {
                }
            }
        }

        void mCurrentView_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            if (PreviewKeyDown != null)
            {
                try
                {
                    // The view's PreviewKeyDownEventArgs is passed on unchanged, so a subscriber
                    // can set IsInputKey on the same object.
                    PreviewKeyDown(this, e);
                }
                catch
                {
                }
            }
        }

        void mXmlEditor_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (Closed != null)
            {
                try
                {
                    Closed(this, e);
                }
                catch
                {
                }
            }
        }
        
        void mXmlEditor_OnPrintingEvent(object sender, EventArgs e)
        {
            if (Printing != null)
            {
                try
                {
                    Printing(this, e);
                }
                catch
                {
                }
            }
        }

        void mBoxView_EnableLocksChanged(object sender, EventArgs e)
        {
            if (EnableLocksChanged != null)
            {
                try
                {
                    EnableLocksChanged(this, e);
                }
                catch
                {
                }
            }
        }
        
        void mBoxView_ShowLocksChanged(object sender, EventArgs e)
        {
            if (ShowLocksChanged != null)
            {
                try
                {
                    ShowLocksChanged(this, e);
                }
                catch
                {
                }
            }
        }
        
        void Settings_ShowChangesChanged(object sender, EventArgs e)
        {
            if (ShowChangesChanged != null)
            {
                try
                {
                    ShowChangesChanged(this, e);
                }
                catch
                {
                }
            }
        }

        void SourceControlProvider_OnCheckingInEvent(object sender, EventArgs e)
        {
            if (CheckingIn != null)
            {
                try
                {
                    CheckingIn(this, e);
                }
                catch
                {
                }
            }
        }

        void ActivePane_FocusedControlChanged(object sender, EventArgs e)
        {
            // A focused BoxView counts as CurrentView. Any other focused control, including none,
            // counts as CodeEditorView.
            var editorView = mXmlEditor.ActivePane.FocusedControl is BoxView ? EditorView.CurrentView : EditorView.CodeEditorView;
            // The result is compared with CurrentEditorView, whose getter may first recompute
            // mCurrentEditorView from the primary editor's split-view flag. The value is stored
            // and the event raised only when the two are equal.
            if (editorView != CurrentEditorView)
            {
                return;
            }

            mCurrentEditorView = editorView;

            if (CurrentEditorViewChanged != null)
            {
                try
                {
                    CurrentEditorViewChanged(this, e);
                }
                catch
                {
                }
            }
        }

        #endregion
        
        #region Public Properties
        
        /// <summary>
        /// After a reload this returns a new selection object; callers that kept an earlier
        /// reference still hold the selection built for the old view.
        /// </summary>
        public ISelection Selection
        {
            get
            {
                return mSelection;
            }
        }
        
        /// <summary>
        /// EnableLocks and ShowLocks read and write the view settings. Their getters report false
        /// when there is no view, while their setters dereference the view directly.
        /// </summary>
        public bool EnableLocks
        {
            get
            {
                if (mBoxView == null)
                {
                    return false;
                }
                
                return mBoxView.Settings.EnableLocks;
            }
            set
            {
                mBoxView.Settings.EnableLocks = value;
            }
        }
        
        public bool ShowLocks
        {
            get
            {
                if (mBoxView == null)
                {
                    return false;
                }
                
                return mBoxView.Settings.ShowLocks;
            }
            set
            {
                mBoxView.Settings.ShowLocks = value;
            }
        }

        /// <summary>
        /// Reads and writes the layout's settings rather than the view's. The getter reports false
        /// without a view.
        /// </summary>
        public bool ShowChanges
        {
            get
            {
                if (mBoxView == null)
                {
                    return false;
                }

                return mBoxView.CurrentLayout.Settings.ShowChanges;
            }
            set
            {
                mBoxView.CurrentLayout.Settings.ShowChanges = value;
            }
        }

        /// <summary>
        /// Prefers live state. When the application's primary editor has an active pane whose view
        /// is an XmlEditor, the cache is overwritten from that editor's split-view flag: active
        /// gives CodeEditorView, inactive gives CurrentView. A null anywhere along that chain, or a
        /// view of another type, returns the last cached value. That editor is looked up separately
        /// from mXmlEditor.
        /// </summary>
        public EditorView CurrentEditorView
        {
            get
            {
                XmlEditor editor = TELTATRO.AppKit.Application.Shared?.PrimaryEditor?.ActivePane?.View as XmlEditor;
                if (editor != null)
                {
                    mCurrentEditorView = editor.IsSplitViewEditorActive ? EditorView.CodeEditorView : EditorView.CurrentView;
                }
                return mCurrentEditorView;
            }
        }
        
        #endregion
        
        #region Public Methods
        
        /// <summary>
        /// Returns null when the editor has no current URL; otherwise it returns the local
        /// file-system path of its Uri form.
        /// </summary>
        public string GetSourceUrl()
        {
            return mXmlEditor.CurrentUrl?.ToSystemUri().LocalPath;
        }
        
        /// <summary>
        /// Has the view's change tracker write its header into the current document, then returns
        /// that document. GetDocumentXml and GetDocumentText do the same, so each call writes the
        /// header again before reading.
        /// </summary>
        public XmlDocument GetXmlDocument()
        {
            mBoxView.ChangeTracker.WriteHeader(mBoxView.CurrentXmlDocument, null);
            return mBoxView.CurrentXmlDocument;
        }

        public string GetDocumentXml()
        {
            mBoxView.ChangeTracker.WriteHeader(mBoxView.CurrentXmlDocument, null);
            return mBoxView.CurrentXmlDocument.OuterXml;
        }
        
        /// <summary>
        /// Goes through GetXmlDocument, so the header is written first, then flattens the body into
        /// plain text.
        /// </summary>
        public string GetDocumentText()
        {
            return GetDocumentText(GetXmlDocument());
        }
        
        /// <summary>
        /// Node edits share one sequence: start a view operation, have the change tracker add the
        /// change with trackChange passed on, and run the operation. Then the split editor's code
        /// editor is flagged for reload and the view signals a content change. The cast throws
        /// InvalidCastException if the split controller is of another type.
        /// </summary>
        public void InsertDocumentNode(XmlNode parentNode, XmlNode newNode, int pos, bool trackChange)
        {
            Operation op = mBoxView.StartOperation(S.Get(3, "Replace Node"));
            mBoxView.ChangeTracker.AddInsertNodeChange(op, trackChange, parentNode, newNode, pos);
            op.Run();

            ((XmlSplitEditorController)mXmlEditor.SplitEditorController).ShouldReloadCodeEditor = true;

            mBoxView.OnContentChanged();
        }
        
        /// <summary>
        /// Same sequence as InsertDocumentNode, with a change that takes the target's inner content
        /// and attributes from newNode.
        /// </summary>
        public void ReplaceDocumentNode(XmlNode targetNode, XmlNode newNode, bool trackChange)
        {
            Operation op = mBoxView.StartOperation(S.Get(4, "Replace Node"));
            mBoxView.ChangeTracker.AddReplaceNodeInnerAndAttributesChange(op, trackChange, targetNode, newNode);
            op.Run();

            ((XmlSplitEditorController)mXmlEditor.SplitEditorController).ShouldReloadCodeEditor = true;

            mBoxView.OnContentChanged();
        }

        /// <summary>
        /// Same sequence as InsertDocumentNode, with a change that removes targetNode.
        /// </summary>
        public void RemoveDocumentNode(XmlNode targetNode, bool trackChange)
        {
            Operation op = mBoxView.StartOperation(S.Get(5, "Replace Node"));
            mBoxView.ChangeTracker.AddRemoveNodeChange(op, trackChange, targetNode);
            op.Run();

            ((XmlSplitEditorController)mXmlEditor.SplitEditorController).ShouldReloadCodeEditor = true;

            mBoxView.OnContentChanged();
        }
        
        /// <summary>
        /// Selects the node range of the view's find result; when Find returns null the selection
        /// is left unchanged. Unlike the XmlNode overload, it does not bump PendingScollToVisible.
        /// </summary>
        public void Select(string searchString)
        {
            FindSelection findSelection = mBoxView.Find(searchString);
            if (findSelection != null)
            {
                mBoxView.SetSelection(findSelection.NodeRange);
            }
        }
        
        /// <summary>
        /// A null node does nothing. The layout's whole XmlDocument, matched by reference, is
        /// selected as is. A node whose range equals the range from path (0) to path (1) is skipped
        /// without selecting.
        /// </summary>
        public void Select(XmlNode searchNode)
        {
            if (searchNode == null)
            {
                return;
            }
            
            if (searchNode == mXmlEditor.CurrentLayout.BoxDocument.XmlDocument)
            {
                //select all
                mBoxView.SetSelection(searchNode);
                return;
            }

            XmlNodeRange nodeRange = new XmlNodeRange(searchNode);
            XmlNodePath fromPath = new XmlNodePath();
            XmlNodePath toPath = new XmlNodePath();
            fromPath.Push(0);
            toPath.Push(1);           
            if (nodeRange.Equals(new XmlNodeRange(fromPath, toPath)))
            {
                return;
            }
            
            // An element is narrowed to its text. The descent follows first children down to the
            // first text node and last children down to the last one, and the selection runs from
            // offset 0 in the first to the end of the last. Example: <p><b>ab</b>cd</p> selects
            // from "ab" at 0 to "cd" at 2. If either descent ends on a non-text leaf, such as
            // <p><br/>x</p>, nothing is selected.
            if (searchNode is XmlElement)
            {
                XmlNode startNode = FindFirstTextNode(searchNode.FirstChild);
                if (startNode == null)
                {
                    return;
                }
                XmlNode endNode = FindLastTextNode(searchNode.LastChild);
                if (endNode == null)
                {
                    return;
                }
                fromPath = new XmlNodePath(startNode);
                toPath = new XmlNodePath(endNode);
                fromPath.Push(0);
                toPath.Push(endNode.InnerText.Length);
            }
            else if (searchNode is XmlText)
            {
                // Both ends share the text node's own path; the clone keeps the two Push calls
                // from landing on one path object. Offsets run from 0 to the text's length.
                fromPath = nodeRange.FromPath;
                toPath = fromPath.Clone();
                fromPath.Push(0);
                toPath.Push(searchNode.InnerText.Length);               
            }
            
            // Any other node type reaches here with the (0) and (1) paths built above and selects
            // that range.
            nodeRange = new XmlNodeRange(fromPath, toPath);
            mBoxView.SetSelection(nodeRange);
            // Bumps the view's PendingScollToVisible counter, as SetCursorPosition also does.
            mBoxView.PendingScollToVisible++;
        }

        /// <summary>
        /// Positions are character offsets counted from the body element found under the document
        /// element, and SetCursorPosition maps such an offset back to a node path. With no primary
        /// selection start, the result is 0.
        /// </summary>
        public int GetCursorPosition()
        {
            //skip header and head
            XmlNode bodyNode = XmlNodeWrapper.LookupChild(mBoxView.CurrentXmlDocument.DocumentElement, "body");
            if (mBoxView.BoxSelection.PrimaryFromPath == null)
            {
                return 0;
            }
            
            return mBoxView.BoxSelection.PrimaryFromPath.ToCharacterFromPosition(bodyNode).Position;
        }
        
        public void SetCursorPosition(int position)
        {
            //skip header and head
            XmlNode bodyNode = XmlNodeWrapper.LookupChild(mBoxView.CurrentXmlDocument.DocumentElement, "body");
            XmlNodePath nodePath = new XmlPosition(bodyNode, position).ToNodePath(false);
            mBoxView.SetSelection(nodePath);
            mBoxView.PendingScollToVisible++;
        }
        
        /// <summary>
        /// Accepts only a url whose extension is exactly ".css"; the comparison is case-sensitive,
        /// so ".CSS" returns false. A relative url is resolved under the plugins: scheme, for
        /// example "styles/a.css" becomes "plugins:styles/a.css". The stylesheet is added only if
        /// that path exists on disk; the layout then recomputes its stylesheet and the view is
        /// refreshed. If any check fails, it returns false with nothing changed.
        /// </summary>
        public bool ApplyStylesheet(string url)
        {
            bool success = false;
            
            if (Path.GetExtension(url) == ".css")
            {
                IUrl link = new TELTATRO.CoreKit.Url(url);
                if (link.IsRelative)
                {
                    link = new TELTATRO.CoreKit.Url("plugins:" + url);
                }
                
                if (System.IO.File.Exists(link.ToFileSystemPath()))
                {
                    mBoxView.CurrentLayout.StylesheetsToAdd.Add(new TELTATRO.CssKit.CssStylesheetLink(link));
                    mBoxView.CurrentLayout.ComputeStylesheet();
                    success = true;
                    UpdateView();
                }
            }
            
            return success;
        }
        
        /// <summary>
        /// Resolves the url the same way, then removes every added stylesheet whose link maps to
        /// the same file-system path, compared as exact strings. It reports true whenever the file
        /// exists, even if no entry matched.
        /// </summary>
        public bool RemoveStylesheet(string url)
        {
            bool success = false;
            
            if (Path.GetExtension(url) == ".css")
            {
                IUrl pluginPath = new TELTATRO.CoreKit.Url(url);
                if (pluginPath.IsRelative)
                {
                    pluginPath = new TELTATRO.CoreKit.Url("plugins:" + url);
                }
                
                if (File.Exists(pluginPath.ToFileSystemPath()))
                {
                    mBoxView.CurrentLayout.StylesheetsToAdd.RemoveAll(css => css.Link.ToFileSystemPath() == pluginPath.ToFileSystemPath());
                    mBoxView.CurrentLayout.ComputeStylesheet();
                    success = true;
                    UpdateView();
                }
            }
            
            return success;
        }
        
        /// <summary>
        /// Refreshes by handing a ViewRefreshCommand for the current view to the editor's
        /// TryInvokeInMainThread rather than updating the view directly.
        /// </summary>
        public void UpdateView()
        {
            mXmlEditor.TryInvokeInMainThread(mBoxView, this, new ViewRefreshCommand());
        }
        
        public List<ToolStripItem> GetUserPendingContextMenuItems()
        {
            return mBoxView.UserContextMenuItems;
        }
        
        /// <summary>
        /// Joins set and name into one variable name with FormatLongVariable, then returns the
        /// FormattedValue of the view's lookup for it.
        /// </summary>
        public string LookupVariableValue(string set, string name)
        {
            string fullName = VariableFormatter.FormatLongVariable(set, name);
            return mBoxView.LookupVariable(fullName).FormattedValue;
        }
        
        public bool Save()
        {
            return mXmlEditor.Save();
        }
        
        public void Close()
        {
            mXmlEditor.Close();
        }
        
        /// <summary>
        /// Opens a batch. The first call starts a view operation set to run each change as it is
        /// added and not to set the selection, then subscribes to the document's NodeChanged,
        /// NodeInserted and NodeRemoving. Calls made while a batch is open are ignored, name
        /// included. Edits made through XmlDocument calls until EndOperation are recorded by
        /// CurrentDocumentChanged.
        /// </summary>
        public void StartOperation(string name = null)
        {
            if (mOperation == null)
            {
                mOperation = mBoxView.StartOperation(name);
                mOperation.RunEachChange = true;
                mOperation.SetSelection = false;
                mBoxView.CurrentXmlDocument.NodeChanged += new XmlNodeChangedEventHandler(CurrentDocumentChanged);
                mBoxView.CurrentXmlDocument.NodeInserted += new XmlNodeChangedEventHandler(CurrentDocumentChanged);
                // NodeRemoving fires before the node leaves the tree, so the removal is captured
                // while the node is still attached.
                mBoxView.CurrentXmlDocument.NodeRemoving += new XmlNodeChangedEventHandler(CurrentDocumentChanged);
            }
        }
        
        /// <summary>
        /// The handlers are removed before Run, so document events raised during Run are not
        /// recorded into the batch. The field is then cleared so a new batch can start. Without an
        /// open batch, this does nothing.
        /// </summary>
        public void EndOperation()
        {
            if (mOperation != null)
            {
                mBoxView.CurrentXmlDocument.NodeChanged -= CurrentDocumentChanged;
                mBoxView.CurrentXmlDocument.NodeInserted -= CurrentDocumentChanged;
                mBoxView.CurrentXmlDocument.NodeRemoving -= CurrentDocumentChanged;
                mOperation.Run();
                mOperation = null;
            }
        }
        
        /// <summary>
        /// Records an event only while a batch is open. Events raised while the operation manager's
        /// EndCount is nonzero, or while the layout is saving, are dropped.
        /// </summary>
        private void CurrentDocumentChanged(Object sender, XmlNodeChangedEventArgs e)
        {
            if (mOperation != null && mOperation.OperationManager.EndCount == 0 && !mBoxView.CurrentLayout.WithinSave)
            {
                mOperation.AddChange(new XmlNodeChange(e));
            }
        }
        
        #endregion
        
        #region Helper Methods
        
        /// <summary>
        /// Expects the body element to be the last child of the document element, compared
        /// without regard to case; otherwise it returns null. Tables become tab-separated rows, and
        /// every other leaf ends its own line.
        /// </summary>
        string GetDocumentText(XmlDocument xmlDocument)
        {
            StringBuilder sb = new StringBuilder();
            
            XmlNode bodyNode = xmlDocument.DocumentElement.LastChild;
            if ( string.Compare(bodyNode.Name, "body", true) == 0 )
            {
                foreach (XmlNode node in bodyNode.ChildNodes)
                {
                    if (string.Compare(node.Name, "table", true) == 0 && node.HasChildNodes)
                    {
                        // A table with children goes to GetFormattedTableText. A childless node,
                        // including a text node or an empty <br/>, adds its text and a line break.
                        // Any other node is flattened by GetNestedNodeText; for example, <p>hi</p>
                        // yields "hi" and a newline.
                        sb.Append(GetFormattedTableText(node));
                    }
                    else if (node.HasChildNodes == false)
                    {
                        sb.Append(node.InnerText);
                        sb.AppendLine();
                    }
                    else
                    {
                        sb.Append(GetNestedNodeText(node));
                    }
                }
                
                return sb.ToString();
            }
            
            return null;
        }
        
        /// <summary>
        /// Treats the table's last child as the row container and each of its children as a row.
        /// Each cell's InnerText is written followed by a tab, so each line ends in a tab before
        /// its break; cells a and b give "a\tb\t" and a newline. Only the last child's children are
        /// read as rows.
        /// </summary>
        string GetFormattedTableText(XmlNode tableNode)
        {
            StringBuilder sb = new StringBuilder();
            
            XmlNode bodyNode = tableNode.LastChild;
            
            foreach (XmlNode rowNode in bodyNode.ChildNodes)
            {
                foreach (XmlNode cellNode in rowNode.ChildNodes)
                {
                    sb.Append(cellNode.InnerText);
                    sb.Append("\t");
                }
                sb.AppendLine();
            }
            
            return sb.ToString();
        }
        
        /// <summary>
        /// Depth-first. Each leaf descendant adds its InnerText and a line break, and nodes with
        /// children only recurse, so inline markup splits lines:
        /// &lt;p&gt;a&lt;b&gt;b&lt;/b&gt;&lt;/p&gt; gives "a" and "b" on separate lines.
        /// </summary>
        string GetNestedNodeText(XmlNode node)
        {
            StringBuilder sb = new StringBuilder();
            
            foreach (XmlNode childNode in node.ChildNodes)
            {
                if ( childNode.HasChildNodes )
                {
                    sb.Append(GetNestedNodeText(childNode));
                }
                else
                {
                    sb.Append(childNode.InnerText);
                    sb.AppendLine();
                }
            }
            
            return sb.ToString();
        }
        
        /// <summary>
        /// Follows first children until it reaches an XmlText. A null start or any other leaf, such
        /// as whitespace, CDATA or an empty element, yields null.
        /// </summary>
        XmlNode FindFirstTextNode(XmlNode node)
        {
            while(node != null && !(node is XmlText))
            {
                node = node.FirstChild;
            }
            
            return node;
        }
        
        /// <summary>
        /// Mirror of FindFirstTextNode that follows last children instead.
        /// </summary>
        XmlNode FindLastTextNode (XmlNode node)
        {
            while(node != null && !(node is XmlText))
            {
                node = node.LastChild;
            }
            
            return node;
        }

        #endregion
    }
}
