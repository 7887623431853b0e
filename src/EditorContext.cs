/*
 * Tracks which XML editor is active inside the application's main root editor and keeps one
 * EditorDocument wrapper per XML editor, keyed by that editor. The constructor builds the map from
 * the editors already open and reads the current state, then subscribes to three root-editor
 * events. When an editor is added or the active pane changes, the map is updated and SwitchContext
 * refreshes the current editor, view and document and raises DocumentSwitched. Closing a wrapped
 * document removes its entry, and the context is recomputed if that document was current. Dispose
 * unsubscribes the handlers and cleans up every wrapper.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Schema;
using TELTATRO.AppKit;
using TELTATRO.CatapultProjectKit;
using TELTATRO.CoreKit;
using TELTATRO.PluginAPIKit;
using TELTATRO.XmlEditorKit;
using TELTATRO.WpfKit;

namespace TELTATRO.PluginEngineKit
{
    public class EditorContext : IEditorContext
    {

		/// <summary>
		/// Read once, when the instance is constructed. Every event subscription and editor lookup
		/// in this class goes through this root editor.
		/// </summary>
		private Editor mRootEditor = TELTATRO.AppKit.Application.Shared.PrimaryEditor.MainRootEditor;
        private XmlEditor mCurrentXmlEditor;
        private XmlTextKit.BoxView mCurrentView;
        /// <summary>
        /// Every value is an EditorDocument created by this class with its Closed event hooked to
        /// doc_OnClosed. The constructor replaces this initial empty map.
        /// </summary>
        private Dictionary<XmlEditor, IDocument> mDocumentDictionary = new Dictionary<XmlEditor, IDocument>();
        private EditorDocument mCurrentDocument;
        /// <summary>
        /// The delegates are kept in fields so that Dispose removes the same instances the
        /// constructor added.
        /// </summary>
        private UrlEventHandler EditorAddedHandler;
        private EventHandler PaneSwitchHandler;
        private EventHandler PaneContainerSwitchHandler;

        /// <summary>
        /// Raised after each refresh of the current editor, view and document. Exceptions thrown by
        /// subscribers are swallowed.
        /// </summary>
        public event EventHandler DocumentSwitched;

		public EditorContext()
		{
			// The map has to exist before InitializeContext runs, because FindCurrentDocument
			// searches it for the active editor's document.
			mDocumentDictionary = GetDocumentList();
            // Nothing outside can have subscribed to DocumentSwitched yet, so during construction
            // this call only fills the fields.
            InitializeContext();

            EditorAddedHandler = new UrlEventHandler(EditorContext_ContainedEditorAdded);
            mRootEditor.ContainedEditorAdded += EditorAddedHandler;

            PaneSwitchHandler = new EventHandler(mRootEditor_ActivePaneChanged);
            mRootEditor.ActivePaneChanged += PaneSwitchHandler;

            PaneContainerSwitchHandler = new EventHandler(mRootEditor_ActivePaneContainerChanged);
            mRootEditor.ActivePaneContainerChanged += PaneContainerSwitchHandler;
		}

        /// <summary>
        /// Init the context.
        /// </summary>
        private void InitializeContext()
        {
            // If the active editor is not an XmlEditor, the editor, the view and the document all
            // become null.
            mCurrentXmlEditor = GetCurrentXmlEditor();
            mCurrentView = mCurrentXmlEditor == null ? null : mCurrentXmlEditor.CurrentView;
            mCurrentDocument = mCurrentXmlEditor == null ? null : FindCurrentDocument() as EditorDocument;

            // Subscribers are called as one multicast invocation, so an exception in one handler
            // stops the later handlers in the list. The catch then discards it.
            if (DocumentSwitched != null)
            {
                try
                {
                    DocumentSwitched(this, new EventArgs());
                }
                catch
                {
                    //Do nothing Add-ins may cause this to throw :(.
                }
            }
        }

        /// <summary>
        /// Switch the context.
        /// </summary>
        /// <param name="context">context</param>
        private void SwitchContext(XmlEditor context)
        {
            // A null context clears the current state. This happens when an added editor turns out
            // not to be an XML editor.
            this.mCurrentXmlEditor = context;
            mCurrentView = context == null ? null : mCurrentXmlEditor.CurrentView;
            mCurrentDocument = context == null ? null : FindCurrentDocument() as EditorDocument;

            if (DocumentSwitched != null)
            {
                try
                {
                    DocumentSwitched(this, new EventArgs());
                }
                catch
                {
                    //Do nothing Add-ins may cause this to throw :(.
                }
            }
        }

        /// <summary>
        /// Get the current xml editor reference.
        /// </summary>
        /// <returns>The active XmlEditor</returns>
        private XmlEditor GetCurrentXmlEditor()
        {
            Editor activeEditor = mRootEditor.FindActiveEditor();

            // The is test is also false for a null result, so having no active editor yields null.
            if (!(activeEditor is XmlEditor))
            {
                return null;
            }

            return (XmlEditor)activeEditor;
        }

        /// <summary>
        /// Get the document list.
        /// </summary>
        /// <returns></returns>
        private Dictionary<XmlEditor, IDocument> GetDocumentList()
        {
            Dictionary<XmlEditor, IDocument> documentDictionary = new Dictionary<XmlEditor, IDocument>();
            foreach (Editor item in  mRootEditor.ContainedEditors)
            {
                // This requires the exact XmlEditor type, so subclasses are skipped here. The
                // editor-added handler uses as and would accept them.
                if (item.GetType() == typeof(XmlEditor))
                {
                    EditorDocument doc = new EditorDocument((XmlEditor)item);
                    doc.Closed += new FormClosedEventHandler(doc_OnClosed);
                    documentDictionary.Add((XmlEditor)item, doc);
                }
            }

            return documentDictionary;
        }

        /// <summary>
        /// Find the current document.
        /// </summary>
        /// <returns>The current document in IDocument format</returns>
        private IDocument FindCurrentDocument()
        {
            // The map is null only after Dispose, and in that case it is rebuilt from the editors
            // currently open.
            if (mDocumentDictionary == null)
            {
                mDocumentDictionary = GetDocumentList();
            }

            // Documents are matched by local file path. The current editor's URL is turned into a
            // system Uri, its LocalPath is compared for string equality with each document's
            // GetSourceUrl(), and the first match wins. The result is null when nothing matches.
            foreach (IDocument doc in mDocumentDictionary.Values)
            {
                //Notes: Comparing on url doesn't always work right. Converting the IUrl to a FileSystem seems better.
                if (this.mCurrentXmlEditor.CurrentUrl != null && doc.GetSourceUrl() == this.mCurrentXmlEditor.CurrentUrl.ToSystemUri().LocalPath)
                {
                    return doc;
                }
            }

            return null;
        }

        /// <summary>
        /// Get the active document
        /// </summary>
        /// <returns></returns>
        public IDocument GetActiveDocument()
        {
            // This is the value cached by the last refresh. It is null when no XML editor is
            // active or no wrapper matched its path.
            return mCurrentDocument;
        }

        /// <summary>
        /// Get the list of Catapult documents.
        /// </summary>
        /// <returns>Gets a list of open editors cast as a Catapult document</returns>
        public IEnumerable<IDocument> GetDocuments()
        {
			// The map's value collection is returned directly, so later additions and removals
			// show through it. A change made during enumeration makes the enumerator throw.
			return this.mDocumentDictionary.Values;
        }
        
        /// <summary>
        /// Gets the TorbeTra schema.
        /// </summary>
        /// <returns></returns>
        public XmlSchema GetTorbeTraSchema()
        {
            // Problems found while reading the schema are written to the console instead of being
            // thrown.
            ValidationEventHandler schemaValidation = delegate(object sender, ValidationEventArgs e) { Console.WriteLine(e.Message); };
            // The schema lives behind the "resources:" URL, which is turned into a file-system
            // path and read. The reader is disposed once XmlSchema.Read returns.
            Url schemaXml = new Url("resources:TorbeTraSchema.xsd", UrlParseOptions.Default, UriKind.RelativeOrAbsolute);
            using (StreamReader reader = new StreamReader(schemaXml.ToFileSystemPath()))
            {
                return XmlSchema.Read(reader, schemaValidation);
            }
        }

        /// <summary>
        /// Open a Catapult document for editing.
        /// </summary>
        /// <param name="filePath">FilePath</param>
        public IDocument OpenDocument(string filePath)
        {
            Url url = new Url(filePath, UrlParseOptions.Default, UriKind.RelativeOrAbsolute);
            mRootEditor.Open(url);
            
            // The returned wrapper is a new instance. It is not added to the map and not hooked to
            // doc_OnClosed.
            return new EditorDocument(mRootEditor.FindContainedEditorByDisplayUrl(url) as XmlEditor);
        }

        /// <summary>
        /// Open a document in a separate view.
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="view"></param>
        public IDocument OpenDocument(string filePath, EditorView view)
        {
            Url url = new Url(filePath, UrlParseOptions.Default, UriKind.RelativeOrAbsolute);

            Registry r = Registry.Shared;
            // Both keys are parsed into PanelType, with Panel1 and Panel2 as the defaults. Only
            // the first key's value, prevPanelCode, decides what is written below.
            PanelType prevPanelCode = Value.GetEnumValue<PanelType>(r.GetString("XmlEditor/UI/SE/Panel1",
                "Panel1"), PanelType.Panel1, true);
            PanelType currentPanelCode = Value.GetEnumValue<PanelType>(r.GetString("XmlEditor/UI/SE/Panel2",
                "Panel2"), PanelType.Panel2, true);
                
             //Have to switch before opening so that capui tags open in design view
              if (view == EditorView.Design)
               {
                   // Design view needs the default order, so the keys are written as Panel1/Panel2
                   // only when the stored order is swapped. For example, a stored Panel1 key of
                   // "Panel2" is flipped for the Open call and written back as Panel2/Panel1 in
                   // the finally block.
                   if (prevPanelCode == PanelType.Panel2)
                   {
                       r.Set("XmlEditor/UI/SE/Panel1", "Panel1");
                       r.Set("XmlEditor/UI/SE/Panel2", "Panel2");
                   }
               }
               else
               {
                   // Any other view needs the swapped order, so the keys are flipped only when
                   // they currently hold the default order.
                   if (prevPanelCode == PanelType.Panel1)
                   {
                       r.Set("XmlEditor/UI/SE/Panel1", "Panel2");
                       r.Set("XmlEditor/UI/SE/Panel2", "Panel1");
                   }
               }
               
            try
            {
                mRootEditor.Open(url);
            }
            finally
            {
                // Afterwards the registry is restored to the order read before the call, also when
                // Open throws.
                if (prevPanelCode == PanelType.Panel1)
                {
                    r.Set("XmlEditor/UI/SE/Panel1", "Panel1");
                    r.Set("XmlEditor/UI/SE/Panel2", "Panel2");
                }
                else
                {
                    r.Set("XmlEditor/UI/SE/Panel1", "Panel2");
                    r.Set("XmlEditor/UI/SE/Panel2", "Panel1");
                }
            }

            // As in the single-argument overload, this wrapper is created fresh and is kept
            // outside the map.
            return new EditorDocument(mRootEditor.FindContainedEditorByDisplayUrl(url) as XmlEditor);
        }

        public void Dispose()
        {
            // Removing the stored delegates stops the root editor from calling into this instance
            // after disposal.
            mRootEditor.ContainedEditorAdded -= EditorAddedHandler;
            mRootEditor.ActivePaneChanged -= PaneSwitchHandler;
            mRootEditor.ActivePaneContainerChanged -= PaneContainerSwitchHandler;

            // Every value can be cast to EditorDocument because only GetDocumentList and the
            // editor-added handler add entries, and both add EditorDocument objects.
            foreach (IDocument item in mDocumentDictionary.Values)
            {
                ((EditorDocument)item).CleanUp();
            }

            mCurrentDocument = null;
            mDocumentDictionary.Clear();
            mDocumentDictionary = null;
            mCurrentView = null;
            mCurrentXmlEditor = null;
        }

        void doc_OnClosed(object sender, FormClosedEventArgs e)
        {
            EditorDocument doc = (EditorDocument)sender;
            // The entry is found by a linear search on the value. First throws
            // InvalidOperationException if the closed document is no longer in the map.
            KeyValuePair<XmlEditor, IDocument> kvp = mDocumentDictionary.First(entry => entry.Value == doc);
            mDocumentDictionary.Remove(kvp.Key);

            // The context is recomputed from the root editor's active editor only when the closed
            // editor was the current one. InitializeContext raises DocumentSwitched.
            if (kvp.Key == mCurrentXmlEditor)
            {
                InitializeContext();
            }
        }

		void EditorContext_ContainedEditorAdded(object sender, UrlEventArgs e)
        {
            // The new editor is looked up by the event's URL and is null if it is not an XML
            // editor. The ContainsKey check keeps Add from throwing on an editor that is already
            // mapped.
            XmlEditor editor = mRootEditor.FindContainedEditorByDisplayUrl(e.Url) as XmlEditor;
            if (editor != null && !mDocumentDictionary.ContainsKey(editor))
            {
                EditorDocument doc = new EditorDocument(editor);
                doc.Closed += new FormClosedEventHandler(doc_OnClosed);
                this.mDocumentDictionary.Add(editor, doc);
            }

            // The switch runs even when editor is null, which clears the current editor, view and
            // document.
            SwitchContext(editor);
        }

        void mRootEditor_ActivePaneContainerChanged(object sender, EventArgs e)
        {
            PaneContainerEventArgs args = e as PaneContainerEventArgs;
            // Only a selected pane whose view is an XmlEditor can cause a switch. Other event
            // argument types and empty containers are ignored.
            if (args != null && args.PaneContainer.SelectedPane != null
                && args.PaneContainer.SelectedPane.View is XmlEditor)
            {
                XmlEditor editor = args.PaneContainer.SelectedPane.View as XmlEditor;
                if (mCurrentXmlEditor == null)
                {
                    SwitchContext(editor);
                }
                else
                {
                    // The file-system paths are compared, so a second pane showing the file that
                    // is already current does not raise DocumentSwitched. Because of ?. a current
                    // editor without a URL compares as null, so any selected editor that has a URL
                    // counts as different. A selected editor without a URL never replaces a
                    // current one.
                    if (editor.CurrentUrl != null && editor.CurrentUrl.ToFileSystemPath() != mCurrentXmlEditor.CurrentUrl?.ToFileSystemPath())
                    {
                        SwitchContext(editor);
                    }
                }
            }
        }

        /// <summary>
        /// Applies the same rule as the container handler, here to the active-pane event.
        /// </summary>
        void mRootEditor_ActivePaneChanged(object sender, EventArgs e)
        {
            PaneContainerEventArgs args = e as PaneContainerEventArgs;
            if (args != null && args.PaneContainer.SelectedPane != null
                && args.PaneContainer.SelectedPane.View is XmlEditor)
            {
                XmlEditor editor = args.PaneContainer.SelectedPane.View as XmlEditor;
                if (mCurrentXmlEditor == null)
                {
                    SwitchContext(editor);
                }
                else
                {
                    if (editor.CurrentUrl != null && editor.CurrentUrl.ToFileSystemPath() != mCurrentXmlEditor.CurrentUrl?.ToFileSystemPath())
                    {
                        SwitchContext(editor);
                    }
                }
            }
        }
    }
}
