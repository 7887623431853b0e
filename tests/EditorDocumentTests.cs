/*
 * Drives one opened topic document through the plugin document interface and checks the results on
 * its XmlEditor and BoxView. It covers text extraction, node edits run as operations with tracked
 * changes, selection and cursor positions, stylesheets, view settings, forwarded events and a
 * cancelled save. xUnit builds a new instance per test, so each test starts from its own freshly
 * written copy of the shared topic, whose editor is read back as the primary editor's active one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.PluginAPIKit;
using TELTATRO.XmlEditorKit;
using TELTATRO.XmlTextKit;
using Xunit;
using Application = TELTATRO.AppKit.Application;

namespace TELTATRO.PluginEngineKit.Tests
{
    public class EditorDocumentTests
    {
        readonly IDocument mDocument;
        readonly XmlEditor mEditor;
        readonly string mPath;

        public EditorDocumentTests()
        {
            mPath = Topics.Write(EditorContextTests.Topic);
            mDocument = Topics.Open(mPath);
            mEditor = (XmlEditor)Application.Shared.PrimaryEditor.FindActiveEditor();
        }

        BoxView View
        {
            get { return mEditor.CurrentView; }
        }

        XmlNode Node(string xpath)
        {
            return mDocument.GetXmlDocument().SelectSingleNode(xpath);
        }

        [Fact]
        public void GivesTheContentAndRunsNodeEditsAsOperations()
        {
            int changed = 0;
            mDocument.ContentChanged += (s, e) => changed++;
            string nl = Environment.NewLine;
            // Only body text is extracted. Outside the table each text node is followed by a
            // newline; inside it, each cell is followed by a tab and each row by a newline.
            Assert.Equal("Title" + nl + "Hello " + nl + "bold" + nl + " world" + nl + "a\tb\t" + nl + "c\td\t" + nl, mDocument.GetDocumentText());

            XmlNode p = mDocument.GetXmlDocument().CreateElement("p");
            p.InnerText = "new";
            // Position 1 of body puts the new p after the h1 and before the existing p. Only this
            // edit passes trackChange true.
            mDocument.InsertDocumentNode(Node("//body"), p, 1, true);
            XmlNode h = mDocument.GetXmlDocument().CreateElement("h1");
            h.InnerText = "Other";
            mDocument.ReplaceDocumentNode(Node("//h1"), h, false);
            mDocument.RemoveDocumentNode(Node("//table"), false);

            Assert.Equal("<body><h1>Other</h1><p>new</p><p>Hello <b>bold</b> world</p></body>", Node("//body").OuterXml);
            // Each of the three edits raises ContentChanged once and adds one operation to the
            // history.
            Assert.Equal(3, changed);
            Assert.Equal(3, View.OperationManager.History.Count);
            Assert.True(((XmlSplitEditorController)mEditor.SplitEditorController).ShouldReloadCodeEditor);
            // Only the tracked insert reaches the head, as ChangeTracker.WriteHeader builds it:
            // the action lowercased and the node's name.
            Assert.Contains("<TorbeTra:change type=\"insert\" node=\"p\" />", mDocument.GetDocumentXml());
            Assert.Single(mDocument.GetXmlDocument().GetElementsByTagName("change", ChangeTracker.Namespace));
            // An XML declaration ahead of the root leaves the extracted text unchanged.
            Assert.Equal("Title" + nl, Topics.Open(Topics.Write("<?xml version=\"1.0\"?><html><body><h1>Title</h1></body></html>")).GetDocumentText());
        }

        [Fact]
        public void GathersAPluginsRawEditsIntoOneOperation()
        {
            XmlDocument xml = mDocument.GetXmlDocument();
            // Raw DOM edits made between StartOperation and EndOperation join the outer operation.
            // The inner pair adds no history entry of its own, so "nested" never appears.
            mDocument.StartOperation("plugin");
            Node("//h1").AppendChild(xml.CreateTextNode("!"));
            mDocument.StartOperation("nested");
            Node("//p").RemoveChild(Node("//b"));
            mDocument.InsertDocumentNode(Node("//body"), xml.CreateElement("hr"), 0, false);
            mDocument.EndOperation();
            mDocument.EndOperation();

            Assert.Equal(new[] { "Replace Node", "plugin" }, View.OperationManager.History.Select(o => o.Name));
            Assert.Equal(new[] { "Insert", "Remove" }, View.OperationManager.History[1].Changes.Select(c => c.Action.ToString()));
        }

        [Fact]
        public void SelectsTextNodesAndCursorPositions()
        {
            mDocument.Select("world");
            Assert.Equal("world", mDocument.Selection.GetText());
            // 16 is where "world" starts when the head's "T" is not counted: "Title" 5 + "Hello "
            // 6 + "bold" 4 + the space 1.
            Assert.Equal(16, mDocument.GetCursorPosition());

            mDocument.Select("missing");
            // Text that is not found leaves the previous selection in place.
            Assert.Equal("world", mDocument.Selection.GetText());

            mDocument.Select(Node("//p"));
            Assert.Equal("Hello bold world", mDocument.Selection.GetText());
            mDocument.Select(Node("//b/text()"));
            Assert.Equal("bold", mDocument.Selection.GetText());
            mDocument.Select(mDocument.GetXmlDocument());
            // Selecting the whole document does take in the head's "T", and joins the text nodes
            // with no separators.
            Assert.Equal("TTitleHello bold worldabcd", mDocument.Selection.GetText());

            mDocument.SetCursorPosition(8);
            Assert.Equal(8, mDocument.GetCursorPosition());
            // Moving the cursor also queues a scroll to make it visible.
            Assert.True(View.PendingScollToVisible > 0);
        }

        [Fact]
        public void AppliesAndRemovesStylesheetsUnderPlugins()
        {
            Directory.CreateDirectory(PluginFolder.Root);
            File.WriteAllText(Path.Combine(PluginFolder.Root, "style.css"), "p { color: red; }");

            // A name without the .css extension and a .css file missing from the plugin folder are
            // both refused, and neither refreshes the view.
            Assert.False(mDocument.ApplyStylesheet("style.txt"));
            Assert.False(mDocument.ApplyStylesheet("missing.css"));
            Assert.Equal(0, View.RefreshCount);

            Assert.True(mDocument.ApplyStylesheet("style.css"));
            // The layout's stylesheet is the joined text of its added stylesheet files, here the
            // single file.
            Assert.Equal("p { color: red; }", View.CurrentLayout.Stylesheet);
            Assert.Equal(1, View.RefreshCount);

            Assert.True(mDocument.RemoveStylesheet("style.css"));
            Assert.Empty(View.CurrentLayout.StylesheetsToAdd);
            // With no stylesheet left, the recomputed stylesheet is empty.
            Assert.Equal("", View.CurrentLayout.Stylesheet);
        }

        [Fact]
        public void ReadsAndSetsTheViewsSettings()
        {
            mDocument.EnableLocks = true;
            mDocument.ShowLocks = true;
            mDocument.ShowChanges = true;
            View.UserContextMenuItems.Add(new ToolStripMenuItem("Pending"));
            // The key joins set and name with a dot, as VariableFormatter.FormatLongVariable does,
            // so LookupVariableValue("General", "Company") finds it.
            View.Variables["General.Company"] = "TELTATRO";

            Assert.True(View.Settings.EnableLocks && View.Settings.ShowLocks && View.CurrentLayout.Settings.ShowChanges);
            Assert.True(mDocument.EnableLocks && mDocument.ShowLocks && mDocument.ShowChanges);
            Assert.Equal("Pending", mDocument.GetUserPendingContextMenuItems().Single().Text);
            Assert.Equal("TELTATRO", mDocument.LookupVariableValue("General", "Company"));
            Assert.Equal(EditorView.CurrentView, mDocument.CurrentEditorView);
            // Moving the focus to the code editor switches the reported view from CurrentView to
            // CodeEditorView.
            mEditor.FocusCodeEditor(true);
            Assert.Equal(EditorView.CodeEditorView, mDocument.CurrentEditorView);
        }

        /// <summary>
        /// Calls the control's non-public On method whose parameter matches the argument's type,
        /// which raises the matching Control event.
        /// </summary>
        static void Raise(Control control, string method, EventArgs e)
        {
            control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { e.GetType() }, null)
                .Invoke(control, new object[] { e });
        }

        /// <summary>Subscribes a handler that records each event's name, and checks its sender, to every event.</summary>
        List<string> Record()
        {
            var raised = new List<string>();
            foreach (EventInfo info in typeof(IDocument).GetEvents())
            {
                string name = info.Name;
                // The handler throws after recording, so every event also checks that the document
                // survives a plugin's failing handler. A wrong sender throws before the name is
                // added, so it shows up as a missing name.
                Action<object> record = sender =>
                {
                    Assert.Same(mDocument, sender);
                    raised.Add(name);
                    throw new InvalidOperationException("a plugin's handler throws");
                };
                // The second parameter of the delegate's Invoke is the event's argument type.
                // Handler<T> wraps the recorder as an Action<object, T>, and CreateDelegate binds
                // that action's Invoke as a handler of the event's own delegate type.
                Type args = info.EventHandlerType.GetMethod("Invoke").GetParameters()[1].ParameterType;
                var handler = typeof(EditorDocumentTests).GetMethod("Handler", BindingFlags.NonPublic | BindingFlags.Static)
                    .MakeGenericMethod(args).Invoke(null, new object[] { record });
                info.AddEventHandler(mDocument, Delegate.CreateDelegate(info.EventHandlerType, handler, "Invoke"));
            }
            return raised;
        }

        static Action<object, T> Handler<T>(Action<object> record)
        {
            return (sender, e) => record(sender);
        }

        [Fact]
        public void ForwardsEveryEventWithTheDocumentAsSenderAndSwallowsThrowingHandlers()
        {
            // Record subscribes after the reload, so the events must come from the new view.
            mEditor.ReloadView();
            List<string> raised = Record();
            var mouse = new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0);

            View.OnContentChanged();
            // The view's mouse down is forwarded as the document's MouseClick.
            Raise(View, "OnMouseDown", mouse);
            Raise(View, "OnMouseDoubleClick", mouse);
            Raise(View, "OnMouseMove", mouse);
            Raise(View, "OnMouseHover", EventArgs.Empty);
            Raise(View, "OnPreviewKeyDown", new PreviewKeyDownEventArgs(Keys.A));
            Raise(View, "OnKeyDown", new KeyEventArgs(Keys.A));
            Raise(View, "OnKeyUp", new KeyEventArgs(Keys.A));
            View.Settings.EnableLocks = true;
            View.Settings.ShowLocks = true;
            View.CurrentLayout.Settings.ShowChanges = true;
            mEditor.FocusCodeEditor(true);
            Assert.True(mDocument.Save());
            // Saves to the path of a freshly written empty file, raising SavingAs and SavedAs.
            mEditor.SaveAs(Topics.Write(""));
            mEditor.Print();
            mEditor.CheckIn();
            mEditor.Close();

            // Sorted ordinally so that the raising order does not matter. The exact match means
            // each IDocument event is raised once.
            Assert.Equal(new[] { "CheckingIn", "Closed", "Closing", "ContentChanged", "CurrentEditorViewChanged", "EnableLocksChanged",
                "KeyDown", "KeyUp", "MouseClick", "MouseDoubleClick", "MouseHover", "MouseMove", "PreviewKeyDown", "Printing",
                "Saved", "SavedAs", "Saving", "SavingAs", "ShowChangesChanged", "ShowLocksChanged" }, raised.OrderBy(n => n, StringComparer.Ordinal));
        }

        [Fact]
        public void ASavingHandlerCanCancelTheSave()
        {
            mDocument.Saving += (s, e) => e.Cancel = true;
            mDocument.RemoveDocumentNode(Node("//table"), false);

            Assert.False(mDocument.Save());
            // The cancelled save leaves the file as written, so the table removal never reaches
            // disk.
            Assert.Equal(EditorContextTests.Topic, File.ReadAllText(mPath));
        }
    }
}
