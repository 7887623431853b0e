// Stand-in for the host application's XML view (TELTATRO.XmlTextKit): the box view over an editor's
// XmlDocument, its layout and settings, operations and tracked changes, the selection and the
// view commands. It computes everything from the loaded XML and the selection; it draws nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using TELTATRO.CssKit;
using TELTATRO.XmlKit;

namespace TELTATRO.XmlTextKit
{
    public class ViewSettings
    {
        bool mEnableLocks, mShowLocks;

        public event EventHandler EnableLocksChanged;
        public event EventHandler ShowLocksChanged;

        public bool EnableLocks
        {
            get { return mEnableLocks; }
            set { mEnableLocks = value; EnableLocksChanged?.Invoke(this, EventArgs.Empty); }
        }

        public bool ShowLocks
        {
            get { return mShowLocks; }
            set { mShowLocks = value; ShowLocksChanged?.Invoke(this, EventArgs.Empty); }
        }
    }

    public class LayoutSettings
    {
        bool mShowChanges;

        public event EventHandler ShowChangesChanged;

        public bool ShowChanges
        {
            get { return mShowChanges; }
            set { mShowChanges = value; ShowChangesChanged?.Invoke(this, EventArgs.Empty); }
        }
    }

    public class BoxDocument
    {
        public BoxDocument(XmlDocument document)
        {
            XmlDocument = document;
        }

        public XmlDocument XmlDocument { get; private set; }
    }

    /// <summary>The laid-out document: its added stylesheets and the stylesheet computed from them.</summary>
    public class Layout
    {
        public Layout(XmlDocument document)
        {
            BoxDocument = new BoxDocument(document);
        }

        public BoxDocument BoxDocument { get; private set; }
        public LayoutSettings Settings { get; } = new LayoutSettings();
        public List<CssStylesheetLink> StylesheetsToAdd { get; } = new List<CssStylesheetLink>();
        public bool WithinSave { get; set; }
        public string Stylesheet { get; private set; } = string.Empty;

        public void ComputeStylesheet()
        {
            Stylesheet = string.Concat(StylesheetsToAdd.Select(css => File.ReadAllText(css.Link.ToFileSystemPath())));
        }
    }

    public class OperationManager
    {
        public int EndCount { get; internal set; }
        public List<Operation> History { get; } = new List<Operation>();
    }

    /// <summary>One change of the document; Apply makes it, unless it was made already.</summary>
    public class XmlNodeChange
    {
        readonly Action mApply;

        public XmlNodeChange(XmlNodeChangedEventArgs e)
        {
            Action = e.Action;
            Node = e.Node;
        }

        internal XmlNodeChange(XmlNodeChangedAction action, XmlNode node, Action apply)
        {
            Action = action;
            Node = node;
            mApply = apply;
        }

        public XmlNodeChangedAction Action { get; private set; }
        public XmlNode Node { get; private set; }
        internal bool Tracked { get; set; }

        internal void Apply()
        {
            mApply?.Invoke();
        }
    }

    /// <summary>A named set of changes that runs, and is undone, as one.</summary>
    public class Operation
    {
        readonly BoxView mView;
        readonly List<XmlNodeChange> mPending = new List<XmlNodeChange>();

        internal Operation(BoxView view, string name)
        {
            mView = view;
            Name = name;
            SetSelection = true;
        }

        public string Name { get; private set; }
        public bool RunEachChange { get; set; }
        public bool SetSelection { get; set; }
        public List<XmlNodeChange> Changes { get; } = new List<XmlNodeChange>();
        public OperationManager OperationManager
        {
            get { return mView.OperationManager; }
        }

        public void AddChange(XmlNodeChange change)
        {
            Changes.Add(change);
            if (RunEachChange)
                Apply(change);
            else
                mPending.Add(change);
        }

        void Apply(XmlNodeChange change)
        {
            OperationManager.EndCount++;
            try
            {
                change.Apply();
            }
            finally
            {
                OperationManager.EndCount--;
            }
            if (change.Tracked)
                mView.ChangeTracker.Changes.Add(change);
        }

        public void Run()
        {
            foreach (XmlNodeChange change in mPending)
                Apply(change);
            mPending.Clear();
            OperationManager.History.Add(this);
        }
    }

    /// <summary>Applies the editor's node changes through an operation and records the tracked ones.</summary>
    public class ChangeTracker
    {
        public const string Namespace = "http://www.teltatro.com/TorbeTra/2025";

        public List<XmlNodeChange> Changes { get; } = new List<XmlNodeChange>();

        static void Add(Operation op, bool trackChange, XmlNodeChangedAction action, XmlNode node, Action apply)
        {
            op.AddChange(new XmlNodeChange(action, node, apply) { Tracked = trackChange });
        }

        public void AddInsertNodeChange(Operation op, bool trackChange, XmlNode parentNode, XmlNode newNode, int pos)
        {
            Add(op, trackChange, XmlNodeChangedAction.Insert, newNode,
                () => parentNode.InsertBefore(newNode, pos < parentNode.ChildNodes.Count ? parentNode.ChildNodes[pos] : null));
        }

        public void AddReplaceNodeInnerAndAttributesChange(Operation op, bool trackChange, XmlNode targetNode, XmlNode newNode)
        {
            Add(op, trackChange, XmlNodeChangedAction.Change, targetNode, () =>
            {
                XmlNode copy = targetNode.OwnerDocument.ImportNode(newNode, true);
                targetNode.Attributes?.RemoveAll();
                while (targetNode.HasChildNodes)
                    targetNode.RemoveChild(targetNode.FirstChild);
                foreach (XmlAttribute a in copy.Attributes?.Cast<XmlAttribute>().ToList() ?? new List<XmlAttribute>())
                    ((XmlElement)targetNode).SetAttributeNode((XmlAttribute)a.CloneNode(true));
                while (copy.HasChildNodes)
                    targetNode.AppendChild(copy.FirstChild);
            });
        }

        public void AddRemoveNodeChange(Operation op, bool trackChange, XmlNode targetNode)
        {
            Add(op, trackChange, XmlNodeChangedAction.Remove, targetNode, () => targetNode.ParentNode.RemoveChild(targetNode));
        }

        /// <summary>Writes the tracked changes into the document's head as the product's changes element.</summary>
        public void WriteHeader(XmlDocument document, object owner)
        {
            XmlElement root = document.DocumentElement;
            XmlNode head = XmlNodeWrapper.LookupChild(root, "head")
                ?? root.InsertBefore(document.CreateElement("head", root.NamespaceURI), root.FirstChild);
            foreach (XmlNode old in head.ChildNodes.OfType<XmlElement>().Where(e => e.NamespaceURI == Namespace).ToList())
                head.RemoveChild(old);
            if (Changes.Count == 0)
                return;
            XmlElement changes = document.CreateElement("TorbeTra", "changes", Namespace);
            foreach (XmlNodeChange change in Changes)
            {
                XmlElement element = document.CreateElement("TorbeTra", "change", Namespace);
                element.SetAttribute("type", change.Action.ToString().ToLowerInvariant());
                element.SetAttribute("node", change.Node.Name);
                changes.AppendChild(element);
            }
            head.AppendChild(changes);
        }
    }

    public class Variable
    {
        public Variable(string formattedValue)
        {
            FormattedValue = formattedValue;
        }

        public string FormattedValue { get; private set; }
    }

    public static class VariableFormatter
    {
        public static string FormatLongVariable(string set, string name)
        {
            return set + "." + name;
        }
    }

    public class FindSelection
    {
        public FindSelection(XmlNodeRange nodeRange)
        {
            NodeRange = nodeRange;
        }

        public XmlNodeRange NodeRange { get; private set; }
    }
}
