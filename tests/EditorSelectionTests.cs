/*
 * Tests the ISelection that an open document exposes. Each test opens the topic text from
 * EditorContextTests.Topic in the shared primary editor, selects text by its content, calls
 * formatting, text or length members, and compares the paragraph's inner XML. The constructor
 * counts ContentChanged raises and keeps the active editor's BoxView, so tests can also check its
 * change tracker and its TrackChanges flag. The last test builds a BoxView with no editor to check
 * how the guarded members behave without one.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Linq;
using System.Xml;
using TELTATRO.PluginAPIKit;
using TELTATRO.XmlEditorKit;
using TELTATRO.XmlTextKit;
using Xunit;
using Application = TELTATRO.AppKit.Application;

namespace TELTATRO.PluginEngineKit.Tests
{
    public class EditorSelectionTests
    {
        readonly IDocument mDocument;
        readonly BoxView mView;
        /// <summary>
        /// Counts ContentChanged raises since construction; each formatting call that changes the
        /// document adds one.
        /// </summary>
        int mChanged;

        public EditorSelectionTests()
        {
            mDocument = Topics.Open(Topics.Write(EditorContextTests.Topic));
            mDocument.ContentChanged += (s, e) => mChanged++;
            // Read after Topics.Open, so it is the view showing mDocument; the casts throw if the
            // active editor is not an XmlEditor.
            mView = ((XmlEditor)Application.Shared.PrimaryEditor.FindActiveEditor()).CurrentView;
        }

        ISelection Selection
        {
            get { return mDocument.Selection; }
        }

        string Paragraph
        {
            // SelectSingleNode returns the first p in document order, so asserts compare its
            // markup, including wrappers that formatting adds.
            get { return mDocument.GetXmlDocument().SelectSingleNode("//p").InnerXml; }
        }

        [Fact]
        public void FormatsTheSelectionAndReadsItsFormatting()
        {
            mDocument.Select("world");

            // Each formatting call returns true when applied, and the matching Is property then
            // reports the new state.
            Assert.True(Selection.Bold() && Selection.IsBold);
            Assert.True(Selection.Italicize() && Selection.IsItalic);
            Assert.True(Selection.Underline() && Selection.IsUnderlined);
            Assert.True(Selection.FormatStyle("note"));
            Assert.Equal("note", Selection.GetStyle());
            Assert.True(Selection.ChangeFontFamily("Arial"));
            Assert.Equal("Arial", Selection.GetFontFamily());
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // A German culture writes 10.5 as "10,5"; running the change under it checks that the
            // markup below still gets "10.5pt".
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.True(Selection.ChangeFontSize(10.5f));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
            Assert.Equal(10.5f, Selection.GetFontSize());
            Assert.True(Selection.ChangeForeColor(Color.Red) && Selection.ChangeBackColor(Color.Blue));
            Assert.Equal(Color.Red.ToArgb(), Selection.GetForeColor().ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), Selection.GetBackColor().ToArgb());

            // Wrappers nest in call order, outermost first: b, i, u, then one span per class or
            // style property, while "bold" keeps only its existing b.
            Assert.Equal("Hello <b>bold</b> <b><i><u><span class=\"note\"><span style=\"font-family: Arial\"><span style=\"font-size: 10.5pt\">"
                + "<span style=\"color: Red\"><span style=\"background-color: Blue\">world</span></span></span></span></span></u></i></b>", Paragraph);
            Assert.Equal("world", Selection.GetText());
            // Eight changing calls (bold, italic, underline, style, family, size and both colours)
            // give eight events and eight tracked changes; the getters add none.
            Assert.Equal(8, mChanged);
            Assert.Equal(8, mView.ChangeTracker.Changes.Count);
            Assert.False(mView.TrackChanges);
        }

        [Fact]
        public void BoldOnBoldTextTakesItOff()
        {
            mDocument.Select("bold");

            // Bold toggles: on text already inside b it removes that b, leaving plain text.
            Selection.Bold();

            Assert.False(Selection.IsBold);
            Assert.Equal("Hello bold world", Paragraph);
        }

        [Fact]
        public void WithTrackChangeOffTheViewKeepsItsSettingAndNoContentChangeIsRaised()
        {
            mDocument.Select("world");
            mView.TrackChanges = true;
            // The view asks for tracking, but this selection is told not to record its edits.
            Selection.TrackChange = false;

            Selection.Italicize();

            // The selection's flag does not overwrite the view's setting; with it off, no event is
            // raised, nothing is recorded and the split editor is not asked to reload its code
            // view.
            Assert.True(mView.TrackChanges);
            Assert.Equal(0, mChanged);
            Assert.Empty(mView.ChangeTracker.Changes);
            Assert.False(((XmlSplitEditorController)((XmlEditor)mView.Editor).SplitEditorController).ShouldReloadCodeEditor);
            // A null style class makes FormatStyle throw, and the view's TrackChanges is still
            // true after the failure.
            Assert.ThrowsAny<Exception>(() => Selection.FormatStyle(null));
            Assert.True(mView.TrackChanges);
        }

        [Theory]
        [InlineData(".note")]
        [InlineData(" ")]
        public void RemoveFormatStyleTakesTheClassWithALeadingDotOrAllWhenBlank(string styleClass)
        {
            mDocument.Select("Hello bold");
            Selection.FormatStyle("note");

            Assert.True(Selection.RemoveFormatStyle(styleClass));

            // ".note" names the class with a leading dot and removes only that class; a blank
            // argument removes all formatting, the b element included.
            Assert.Equal(styleClass == " " ? "Hello bold world" : "Hello <b>bold</b> world", Paragraph);
        }

        [Fact]
        public void GivesReplacesAndResizesTheSelectedText()
        {
            mDocument.Select("bold world");
            Assert.Equal("bold world", Selection.GetText());
            // GetXmlNodeList gives one text node per run: "bold" inside b and " world" after it.
            Assert.Equal(new[] { "bold", " world" }, Selection.GetXmlNodeList().Select(n => n.Value));

            mDocument.Select("world");
            Assert.True(Selection.ReplaceText("Earth"));
            Assert.Equal("Hello <b>bold</b> Earth", Paragraph);
            // A null replacement returns false and leaves TrackChanges false.
            Assert.False(Selection.ReplaceText(null));
            Assert.False(mView.TrackChanges);

            mDocument.Select("Hello");
            // Length counts characters from the selection start: 3 trims "Hello" to "Hel", and 8
            // crosses into the b element, giving "Hello bo".
            Selection.SetSelectionLength(3);
            Assert.Equal("Hel", Selection.GetText());
            Selection.SetSelectionLength(8);
            Assert.Equal("Hello bo", Selection.GetText());
        }

        [Fact]
        public void GetTextGivesTheTableTextForASelectionOfCells()
        {
            mDocument.Select("abcd");

            // Across cells, GetText puts a tab between the cells of a row and a newline after each
            // row, so cells a, b, c and d in two rows give "a\tb", newline, "c\td", newline.
            Assert.Equal("a\tb" + Environment.NewLine + "c\td" + Environment.NewLine, Selection.GetText());
        }

        [Fact]
        public void SetSelectionLengthOnABackwardSelectionKeepsTheEarlierEnd()
        {
            mDocument.Select("Hello");
            BoxSelection forward = mView.BoxSelection;
            // Same range with its ends swapped, so the selection runs backwards from the end of
            // "Hello" to its start.
            mView.SetSelection(new BoxSelection(mView.CurrentLayout, forward.PrimaryToPath, forward.PrimaryFromPath));

            // Length is measured from the earlier end, so 2 gives "He" and not the last two
            // characters.
            Selection.SetSelectionLength(2);

            Assert.Equal("He", Selection.GetText());
        }

        [Fact]
        public void WithoutAnEditorTheGuardedMembersDoNothing()
        {
            var xml = new XmlDocument();
            xml.LoadXml(EditorContextTests.Topic);
            // A view with a null editor: the formatting members return false, the Is properties
            // false, the getters null or NaN.
            var view = new BoxView(null, xml);
            view.SetSelection(view.Find("world").NodeRange);
            var selection = new EditorSelection(view);

            Assert.False(selection.Bold() || selection.Italicize() || selection.Underline() || selection.FormatStyle("note")
                || selection.RemoveFormatStyle("note") || selection.ChangeFontFamily("Arial") || selection.ChangeFontSize(12)
                || selection.ChangeForeColor(Color.Red) || selection.ChangeBackColor(Color.Red));
            Assert.False(selection.IsBold || selection.IsItalic || selection.IsUnderlined);
            Assert.Null(selection.GetStyle());
            Assert.Null(selection.GetFontFamily());
            Assert.True(float.IsNaN(selection.GetFontSize()));
            // OuterXml equal to the source string shows no call changed the document.
            Assert.Equal(EditorContextTests.Topic, xml.OuterXml);
        }
    }
}
