/*
 * Checks the editor context that plugins get from PluginFolder.Host(). It covers which documents
 * it lists, which one is active, when DocumentSwitched fires, and how opening in a chosen view
 * treats the stored panel order. The activation tests drive the primary editor directly, to see
 * that the context follows it.
 */
using System.Linq;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.PluginAPIKit;
using TELTATRO.XmlTextKit;
using Xunit;

namespace TELTATRO.PluginEngineKit.Tests
{
    public class EditorContextTests
    {
        /// <summary>
        /// A small topic whose shape the document tests count on: the head title "T", a body h1, a
        /// paragraph that a bold run splits into three text nodes, and a 2 by 2 table.
        /// </summary>
        public const string Topic = "<html><head><title>T</title></head><body><h1>Title</h1><p>Hello <b>bold</b> world</p>"
            + "<table><tbody><tr><td>a</td><td>b</td></tr><tr><td>c</td><td>d</td></tr></tbody></table></body></html>";

        [Fact]
        public void ListsTheOpenDocumentsAndFollowsTheActiveEditor()
        {
            IEditorContext context = PluginFolder.Host().GetEditorContext();
            Editor root = Application.Shared.PrimaryEditor;
            int switched = 0;
            context.DocumentSwitched += (s, e) => switched++;
            string first = Topics.Write(Topic), second = Topics.Write(Topic);

            IDocument opened = context.OpenDocument(first);
            context.OpenDocument(second);

            Assert.Equal(first, opened.GetSourceUrl());
            Assert.Equal(new[] { first, second }, context.GetDocuments().Select(d => d.GetSourceUrl()));
            Assert.Equal(second, context.GetActiveDocument().GetSourceUrl());
            // Each OpenDocument makes the new editor active, and each counts as one switch.
            Assert.Equal(2, switched);

            root.Activate(root.FindContainedEditorByDisplayUrl(new Url(first)));
            Assert.Equal(first, context.GetActiveDocument().GetSourceUrl());
            Assert.Equal(3, switched);
            root.Activate(root.FindContainedEditorByDisplayUrl(new Url(first)));
            // Activating the editor that is already active raises no further switch.
            Assert.Equal(3, switched);

            Assert.Equal(ChangeTracker.Namespace, context.GetTorbeTraSchema().TargetNamespace);
        }

        [Fact]
        public void SwitchesFromAnUnsavedDocumentToASavedOne()
        {
            IHost host = PluginFolder.Host();
            Editor root = Application.Shared.PrimaryEditor;
            Editor unsaved = root.New();
            string path = Topics.Write(Topic);
            root.Open(new Url(path));
            root.Activate(unsaved);
            // The context is taken while the unsaved editor, which has no Url, is the active one.
            IEditorContext context = host.GetEditorContext();

            root.Activate(root.FindContainedEditorByDisplayUrl(new Url(path)));

            Assert.Equal(path, context.GetActiveDocument().GetSourceUrl());
        }

        [Fact]
        public void TheActiveDocumentClosingLeavesTheListAndSwitches()
        {
            IEditorContext context = PluginFolder.Host().GetEditorContext();
            context.OpenDocument(Topics.Write(Topic));
            int switched = 0;
            context.DocumentSwitched += (s, e) => switched++;

            context.GetActiveDocument().Close();

            Assert.Empty(context.GetDocuments());
            Assert.Null(context.GetActiveDocument());
            // Closing the only document raises one switch, to no document.
            Assert.Equal(1, switched);
        }

        /// <summary>
        /// Each row asks for the view that the stored order would not give, since the editor opens
        /// on the code editor only when Panel1 holds "Panel2". Opening must therefore change the
        /// order, then put both keys back, with Panel2 holding the other panel.
        /// </summary>
        [Theory]
        [InlineData("Panel1", EditorView.CodeEditorView)]
        [InlineData("Panel2", EditorView.Design)]
        public void OpensInTheAskedViewAndRestoresThePanelOrder(string panel1, EditorView view)
        {
            IEditorContext context = PluginFolder.Host().GetEditorContext();
            Registry.Shared.Set("XmlEditor/UI/SE/Panel1", panel1);

            IDocument document = context.OpenDocument(Topics.Write(Topic), view);

            Assert.Equal(view, document.CurrentEditorView);
            Assert.Equal(panel1, Registry.Shared.GetString("XmlEditor/UI/SE/Panel1", null));
            Assert.Equal(panel1 == "Panel1" ? "Panel2" : "Panel1", Registry.Shared.GetString("XmlEditor/UI/SE/Panel2", null));
        }
    }
}
