// Stand-in for the host application's box view (TELTATRO.XmlTextKit.BoxView) and its selection:
// the selection is a pair of node paths into the loaded XmlDocument, and what the selection says
// (text, formatting, boxes, table cells) is read from that document.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using TELTATRO.AppKit;
using TELTATRO.XmlKit;

namespace TELTATRO.XmlTextKit
{
    public class BoxView : Control
    {
        public BoxView(Editor editor, XmlDocument document)
        {
            Editor = editor;
            CurrentXmlDocument = document;
            CurrentLayout = new Layout(document);
            BoxSelection = new BoxSelection(CurrentLayout, null, null);
        }

        public Editor Editor { get; private set; }
        public XmlDocument CurrentXmlDocument { get; private set; }
        public Layout CurrentLayout { get; private set; }
        public ViewSettings Settings { get; } = new ViewSettings();
        public ChangeTracker ChangeTracker { get; } = new ChangeTracker();
        public OperationManager OperationManager { get; } = new OperationManager();
        public BoxSelection BoxSelection { get; private set; }
        public int PendingScollToVisible { get; set; }
        public bool TrackChanges { get; set; }
        public List<ToolStripItem> UserContextMenuItems { get; } = new List<ToolStripItem>();
        /// <summary>The variables the host defines for the project, by their long names.</summary>
        public Dictionary<string, string> Variables { get; } = new Dictionary<string, string>();

        public int RefreshCount { get; private set; }

        public event EventHandler ContentChanged;
        public event MouseEventHandler BoxViewMouseDown;
        public event KeyEventHandler ProcessKeyCmd;
        public event KeyEventHandler ProcessKeyUp;

        public void OnContentChanged()
        {
            ContentChanged?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            BoxViewMouseDown?.Invoke(this, e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            ProcessKeyCmd?.Invoke(this, e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
            ProcessKeyUp?.Invoke(this, e);
        }

        public override void Refresh()
        {
            base.Refresh();
            RefreshCount++;
        }

        public Operation StartOperation(string name)
        {
            return new Operation(this, name);
        }

        public Variable LookupVariable(string fullName)
        {
            string value;
            return new Variable(Variables.TryGetValue(fullName, out value) ? value : null);
        }

        XmlElement Root
        {
            get { return CurrentXmlDocument.DocumentElement; }
        }

        internal string DocumentText
        {
            get { return string.Concat(XmlPosition.TextNodes(Root).Select(t => t.Value)); }
        }

        internal int PositionOf(XmlNodePath path)
        {
            return path.ToCharacterFromPosition(Root).Position;
        }

        internal XmlNodePath PathAt(int position, bool atEnd)
        {
            return new XmlPosition(Root, position).ToNodePath(atEnd);
        }

        internal void SelectPositions(int from, int to)
        {
            SetSelection(new BoxSelection(CurrentLayout, PathAt(from, false), PathAt(to, to > from)));
        }

        public FindSelection Find(string text)
        {
            int index = string.IsNullOrEmpty(text) ? -1 : DocumentText.IndexOf(text, StringComparison.Ordinal);
            if (index < 0)
                return null;
            return new FindSelection(new XmlNodeRange(PathAt(index, false), PathAt(index + text.Length, true)));
        }

        public void SetSelection(XmlNodeRange range)
        {
            SetSelection(new BoxSelection(CurrentLayout, range.FromPath, range.ToPath));
        }

        /// <summary>Selects the node's text whole; the document node selects everything.</summary>
        public void SetSelection(XmlNode node)
        {
            List<XmlText> texts = XmlPosition.TextNodes(node is XmlDocument ? Root : node).ToList();
            if (texts.Count == 0)
                return;
            int from = PositionOf(PathOfText(texts[0], 0));
            int to = PositionOf(PathOfText(texts[texts.Count - 1], texts[texts.Count - 1].Value.Length));
            SelectPositions(from, to);
        }

        static XmlNodePath PathOfText(XmlText text, int offset)
        {
            var path = new XmlNodePath(text);
            path.Push(offset);
            return path;
        }

        public void SetSelection(XmlNodePath caret)
        {
            SetSelection(new BoxSelection(CurrentLayout, caret, caret.Clone()));
        }

        public void SetSelection(BoxSelection selection)
        {
            BoxSelection = selection;
        }

        int SelectionStart
        {
            get { return BoxSelection.IsEmpty ? 0 : Math.Min(PositionOf(BoxSelection.PrimaryFromPath), PositionOf(BoxSelection.PrimaryToPath)); }
        }

        int SelectionEnd
        {
            get { return BoxSelection.IsEmpty ? 0 : Math.Max(PositionOf(BoxSelection.PrimaryFromPath), PositionOf(BoxSelection.PrimaryToPath)); }
        }

        public string GetSelectedText(bool formatted)
        {
            return DocumentText.Substring(SelectionStart, SelectionEnd - SelectionStart);
        }

        /// <summary>Puts the text in place of the selection, as one operation, and leaves the caret after it.</summary>
        public string SelectedText
        {
            set
            {
                int start = SelectionStart, end = SelectionEnd, offset = 0;
                bool inserted = false;
                Operation op = StartOperation("Replace Text");
                foreach (XmlText text in XmlPosition.TextNodes(Root).ToList())
                {
                    int length = text.Value.Length;
                    if (end >= offset && start <= offset + length && (!inserted || start < offset + length))
                    {
                        int a = Math.Max(start, offset) - offset, b = Math.Min(end, offset + length) - offset;
                        string insert = inserted ? string.Empty : value;
                        inserted = true;
                        string newValue = text.Value.Substring(0, a) + insert + text.Value.Substring(b);
                        op.AddChange(new XmlNodeChange(XmlNodeChangedAction.Change, text, () => text.Value = newValue) { Tracked = TrackChanges });
                    }
                    offset += length;
                }
                op.Run();
                SelectPositions(start + value.Length, start + value.Length);
            }
        }

        /// <summary>Wraps the selected text in a new element that setUp completes, one per text node it
        /// crosses, as one operation, and selects the wrapped text.</summary>
        internal void WrapSelection(string name, Action<XmlElement> setUp)
        {
            int start = SelectionStart, end = SelectionEnd, offset = 0;
            if (end <= start)
                return;
            Operation op = StartOperation("Format");
            foreach (XmlText text in XmlPosition.TextNodes(Root).ToList())
            {
                int length = text.Value.Length;
                int a = Math.Max(start, offset) - offset, b = Math.Min(end, offset + length) - offset;
                offset += length;
                if (a >= b)
                    continue;
                XmlText target = text;
                op.AddChange(new XmlNodeChange(XmlNodeChangedAction.Insert, text, () =>
                {
                    XmlText middle = a > 0 ? target.SplitText(a) : target;
                    if (b - a < middle.Value.Length)
                        middle.SplitText(b - a);
                    XmlElement element = CurrentXmlDocument.CreateElement(name, Root.NamespaceURI);
                    setUp(element);
                    middle.ParentNode.ReplaceChild(element, middle);
                    element.AppendChild(middle);
                }) { Tracked = TrackChanges });
            }
            op.Run();
            SelectPositions(start, end);
        }

        /// <summary>Takes the formatting elements that match off the selected text, keeping their
        /// text, as one operation.</summary>
        internal void UnwrapSelection(Func<XmlElement, bool> matches)
        {
            int start = SelectionStart, end = SelectionEnd;
            var elements = new List<XmlElement>();
            foreach (XmlText text in BoxSelection.SelectedTexts())
                for (XmlNode n = text.ParentNode; n is XmlElement e && !GenericSelection.IsBlock(e); n = n.ParentNode)
                    if (matches(e) && !elements.Contains(e))
                        elements.Add(e);
            if (elements.Count == 0)
                return;
            Operation op = StartOperation("Unformat");
            foreach (XmlElement element in elements)
                op.AddChange(new XmlNodeChange(XmlNodeChangedAction.Remove, element, () =>
                {
                    while (element.HasChildNodes)
                        element.ParentNode.InsertBefore(element.FirstChild, element);
                    element.ParentNode.RemoveChild(element);
                }) { Tracked = TrackChanges });
            op.Run();
            SelectPositions(start, end);
        }

        public GenericSelection GenericSelection
        {
            get { return new GenericSelection(BoxSelection.SelectedTexts().FirstOrDefault()); }
        }

        public TableSelection TableSelection
        {
            get { return new TableSelection(this); }
        }

        /// <summary>The selected cells' text, a row a line, cells separated by tabs.</summary>
        public string CopyTableTextSelection(TableSelection selection)
        {
            var sb = new StringBuilder();
            foreach (List<XmlElement> row in selection.Rows)
                sb.AppendLine(string.Join("\t", row.Select(c => c.InnerText)));
            return sb.ToString();
        }
    }

    /// <summary>A laid-out box and the node it shows.</summary>
    public class Box
    {
        public Box(XmlNode sourceNode)
        {
            SourceNode = sourceNode;
        }

        public XmlNode SourceNode { get; private set; }

        public string StyleName
        {
            get { return (SourceNode as XmlElement)?.GetAttribute("class"); }
        }
    }

    public class BoxSelection
    {
        readonly Layout mLayout;

        public BoxSelection(Layout layout, XmlNodePath fromPath, XmlNodePath toPath)
        {
            mLayout = layout;
            PrimaryFromPath = fromPath;
            PrimaryToPath = toPath;
        }

        public XmlNodePath PrimaryFromPath { get; private set; }
        public XmlNodePath PrimaryToPath { get; private set; }

        internal bool IsEmpty
        {
            get { return PrimaryFromPath == null || PrimaryToPath == null; }
        }

        XmlDocument Document
        {
            get { return mLayout.BoxDocument.XmlDocument; }
        }

        public BoxSelection Clone()
        {
            return new BoxSelection(mLayout, PrimaryFromPath?.Clone(), PrimaryToPath?.Clone());
        }

        /// <summary>The text node that holds the point a path names, which may name an element and an
        /// offset into its text.</summary>
        internal XmlNode TextAt(XmlNodePath path, bool atEnd)
        {
            XmlElement root = Document.DocumentElement;
            return new XmlPosition(root, path.ToCharacterFromPosition(root).Position).ToNodePath(atEnd).ToNode(Document, 1);
        }

        XmlNode StartNode
        {
            get { return IsEmpty ? null : TextAt(PrimaryFromPath, false); }
        }

        /// <summary>The text nodes that the selection covers, or the one the caret is in.</summary>
        internal IEnumerable<XmlText> SelectedTexts()
        {
            var texts = new List<XmlText>();
            if (IsEmpty)
                return texts;
            XmlElement root = Document.DocumentElement;
            int a = PrimaryFromPath.ToCharacterFromPosition(root).Position, b = PrimaryToPath.ToCharacterToPosition(root).Position;
            int from = Math.Min(a, b), to = Math.Max(a, b), offset = 0;
            foreach (XmlText text in XmlPosition.TextNodes(root))
            {
                int end = offset + text.Value.Length;
                if ((from < end && to > offset) || (from == to && from >= offset && from <= end && texts.Count == 0))
                    texts.Add(text);
                offset = end;
            }
            return texts;
        }

        public bool IsInTextBox
        {
            get { return StartNode is XmlText; }
        }

        /// <summary>The inline boxes: one for each text node in the selection.</summary>
        public List<Box> Boxes
        {
            get { return SelectedTexts().Select(t => new Box(t)).ToList(); }
        }

        public List<Box> BlockBoxes
        {
            get { return SelectedTexts().Select(t => GenericSelection.BlockOf(t)).Where(b => b != null).Distinct().Select(b => new Box(b)).ToList(); }
        }

        public Box PrimarySpanBox
        {
            get
            {
                for (XmlNode n = StartNode?.ParentNode; n is XmlElement e && !GenericSelection.IsBlock(e); n = n.ParentNode)
                    if (e.LocalName == "span")
                        return new Box(e);
                return null;
            }
        }

        /// <summary>The block that holds both ends of the selection.</summary>
        public Box PrimarySameDepthBlockBox
        {
            get
            {
                if (IsEmpty)
                    return null;
                XmlElement from = GenericSelection.BlockOf(StartNode), to = GenericSelection.BlockOf(TextAt(PrimaryToPath, true));
                return from != null && from == to ? new Box(from) : null;
            }
        }
    }

    /// <summary>The formatting of the selection, read from the elements and style properties around
    /// its first text node.</summary>
    public class GenericSelection
    {
        static readonly string[] Blocks = { "p", "h1", "h2", "h3", "h4", "h5", "h6", "li", "td", "th", "div", "body", "html" };

        readonly List<XmlElement> mElements = new List<XmlElement>();

        public GenericSelection(XmlNode node)
        {
            for (XmlNode n = node?.ParentNode; n is XmlElement e; n = n.ParentNode)
                mElements.Add(e);
        }

        internal static bool IsBlock(XmlElement element)
        {
            return Blocks.Contains(element.LocalName);
        }

        internal static XmlElement BlockOf(XmlNode node)
        {
            for (XmlNode n = node?.ParentNode; n is XmlElement e; n = n.ParentNode)
                if (IsBlock(e))
                    return e;
            return null;
        }

        internal static string StyleValue(XmlElement element, string property)
        {
            foreach (string declaration in element.GetAttribute("style").Split(';'))
            {
                string[] parts = declaration.Split(new[] { ':' }, 2);
                if (parts.Length == 2 && parts[0].Trim() == property)
                    return parts[1].Trim();
            }
            return null;
        }

        string Style(string property)
        {
            return mElements.Select(e => StyleValue(e, property)).FirstOrDefault(v => v != null);
        }

        bool Has(string property, string value, params string[] tags)
        {
            return mElements.Any(e => tags.Contains(e.LocalName)) || Style(property) == value;
        }

        public bool IsBold
        {
            get { return Has("font-weight", "bold", "b", "strong"); }
        }

        public bool IsItalic
        {
            get { return Has("font-style", "italic", "i", "em"); }
        }

        public bool IsUnderline
        {
            get { return Has("text-decoration", "underline", "u"); }
        }

        public string TagAndClass
        {
            get
            {
                XmlElement e = mElements.FirstOrDefault();
                if (e == null)
                    return null;
                string cssClass = e.GetAttribute("class");
                return cssClass.Length == 0 ? e.LocalName : e.LocalName + "." + cssClass;
            }
        }

        public string FontFamily
        {
            get { return Style("font-family") ?? string.Empty; }
        }

        /// <summary>The font size in points, NaN when none is set.</summary>
        public float FontStyleSize
        {
            get
            {
                float size;
                string text = Style("font-size");
                return text != null && text.EndsWith("pt") && float.TryParse(text.Substring(0, text.Length - 2),
                    System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out size) ? size : float.NaN;
            }
        }

        public object ForeColor
        {
            get { return ColorOf(Style("color")); }
        }

        public object BackColor
        {
            get { return ColorOf(Style("background-color")); }
        }

        static Color ColorOf(string text)
        {
            return text == null ? Color.Empty : ColorTranslator.FromHtml(text);
        }
    }

    /// <summary>The table cells between the selection's ends, when they lie in different cells of one table.</summary>
    public class TableSelection
    {
        internal TableSelection(BoxView view)
        {
            Rows = new List<List<XmlElement>>();
            BoxSelection selection = view.BoxSelection;
            if (selection.PrimaryFromPath == null || selection.PrimaryToPath == null)
                return;
            XmlElement from = Cell(selection.TextAt(selection.PrimaryFromPath, false)), to = Cell(selection.TextAt(selection.PrimaryToPath, true));
            if (from == null || to == null || from == to || Table(from) != Table(to))
                return;
            List<XmlElement> cells = Table(from).GetElementsByTagName("*").OfType<XmlElement>()
                .Where(e => e.LocalName == "td" || e.LocalName == "th").ToList();
            int first = Math.Min(cells.IndexOf(from), cells.IndexOf(to)), last = Math.Max(cells.IndexOf(from), cells.IndexOf(to));
            foreach (var row in cells.Skip(first).Take(last - first + 1).GroupBy(c => c.ParentNode))
                Rows.Add(row.ToList());
        }

        internal List<List<XmlElement>> Rows { get; private set; }

        public bool IsEmpty
        {
            get { return Rows.Count == 0; }
        }

        static XmlElement Cell(XmlNode node)
        {
            for (; node != null; node = node.ParentNode)
                if (node is XmlElement e && (e.LocalName == "td" || e.LocalName == "th"))
                    return e;
            return null;
        }

        static XmlElement Table(XmlElement cell)
        {
            for (XmlNode n = cell; n != null; n = n.ParentNode)
                if (n is XmlElement e && e.LocalName == "table")
                    return e;
            return null;
        }
    }

    /// <summary>Redraws the view.</summary>
    public class ViewRefreshCommand : Command
    {
        public override void Execute(object target)
        {
            ((BoxView)target).Refresh();
        }
    }
}
