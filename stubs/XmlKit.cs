// Stand-in for the host application's XML kit (TELTATRO.XmlKit): node paths (child indexes from the
// document, a character offset pushed last), node ranges and character positions counted through
// a node's text.
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace TELTATRO.XmlKit
{
    public enum PathRelation { Same, Before, After, Parent, Child }

    public class XmlNodePath
    {
        readonly List<int> mIndexes = new List<int>();

        public XmlNodePath() { }

        public XmlNodePath(XmlNode node)
        {
            for (; node != null && node.ParentNode != null; node = node.ParentNode)
                mIndexes.Insert(0, IndexOf(node));
        }

        static int IndexOf(XmlNode node)
        {
            int index = 0;
            for (XmlNode n = node.ParentNode.FirstChild; n != node; n = n.NextSibling)
                index++;
            return index;
        }

        public int Count
        {
            get { return mIndexes.Count; }
        }

        public int this[int i]
        {
            get { return mIndexes[i]; }
        }

        public int Last
        {
            get { return mIndexes[mIndexes.Count - 1]; }
        }

        public void Push(int index)
        {
            mIndexes.Add(index);
        }

        public XmlNodePath Clone()
        {
            var path = new XmlNodePath();
            path.mIndexes.AddRange(mIndexes);
            return path;
        }

        /// <summary>The node the path leads to, leaving out the last count indexes.</summary>
        public XmlNode ToNode(XmlDocument document, int dropLast)
        {
            XmlNode node = document;
            foreach (int index in mIndexes.Take(mIndexes.Count - dropLast))
                node = node?.ChildNodes[index];
            return node;
        }

        /// <summary>How other stands to this path; the last index of each is its character offset.</summary>
        public PathRelation Compare(XmlNodePath other)
        {
            int nodes = mIndexes.Count - 1, otherNodes = other.mIndexes.Count - 1;
            for (int i = 0; i < System.Math.Min(nodes, otherNodes); i++)
                if (mIndexes[i] != other.mIndexes[i])
                    return other.mIndexes[i] < mIndexes[i] ? PathRelation.Before : PathRelation.After;
            if (otherNodes > nodes)
                return PathRelation.Child;
            if (otherNodes < nodes)
                return PathRelation.Parent;
            if (other.Last == Last)
                return PathRelation.Same;
            return other.Last < Last ? PathRelation.Before : PathRelation.After;
        }

        /// <summary>The characters of refNode's text that come before the point this path names: the
        /// text before its node, plus the offset.</summary>
        public XmlPosition ToCharacterFromPosition(XmlNode refNode)
        {
            XmlNode node = ToNode(refNode as XmlDocument ?? refNode.OwnerDocument, 1);
            int position = 0;
            return new XmlPosition(refNode, Walk(refNode, node, ref position) ? position + Last : position);
        }

        static bool Walk(XmlNode parent, XmlNode target, ref int count)
        {
            foreach (XmlNode child in parent.ChildNodes)
            {
                if (child == target)
                    return true;
                if (child is XmlText text)
                    count += text.Value.Length;
                else if (Walk(child, target, ref count))
                    return true;
            }
            return false;
        }

        public XmlPosition ToCharacterToPosition(XmlNode refNode)
        {
            return ToCharacterFromPosition(refNode);
        }

        public override bool Equals(object obj)
        {
            return obj is XmlNodePath other && mIndexes.SequenceEqual(other.mIndexes);
        }

        public override int GetHashCode()
        {
            return mIndexes.Aggregate(17, (h, i) => h * 31 + i);
        }
    }

    public class XmlNodeRange
    {
        /// <summary>The range that holds the node whole: from its path to the path of the next sibling.</summary>
        public XmlNodeRange(XmlNode node)
        {
            FromPath = new XmlNodePath(node);
            ToPath = new XmlNodePath();
            for (int i = 0; i < FromPath.Count; i++)
                ToPath.Push(i < FromPath.Count - 1 ? FromPath[i] : FromPath.Last + 1);
        }

        public XmlNodeRange(XmlNodePath fromPath, XmlNodePath toPath)
        {
            FromPath = fromPath;
            ToPath = toPath;
        }

        public XmlNodePath FromPath { get; private set; }
        public XmlNodePath ToPath { get; private set; }

        public override bool Equals(object obj)
        {
            return obj is XmlNodeRange other && FromPath.Equals(other.FromPath) && ToPath.Equals(other.ToPath);
        }

        public override int GetHashCode()
        {
            return FromPath.GetHashCode() ^ ToPath.GetHashCode();
        }
    }

    public class XmlPosition
    {
        readonly XmlNode mNode;

        public XmlPosition(XmlNode node, int position)
        {
            mNode = node;
            Position = position;
        }

        public int Position { get; private set; }

        internal static IEnumerable<XmlText> TextNodes(XmlNode node)
        {
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child is XmlText text)
                    yield return text;
                foreach (XmlText t in TextNodes(child))
                    yield return t;
            }
        }

        /// <summary>The path of the text node and offset at this position; at the boundary of two text
        /// nodes, atEnd takes the end of the first.</summary>
        public XmlNodePath ToNodePath(bool atEnd)
        {
            int remaining = Position;
            XmlText last = null;
            foreach (XmlText text in TextNodes(mNode))
            {
                int length = text.Value.Length;
                if (remaining < length || (atEnd && remaining == length))
                    return PathOf(text, remaining);
                remaining -= length;
                last = text;
            }
            return last != null ? PathOf(last, last.Value.Length) : PathOf(mNode, 0);
        }

        static XmlNodePath PathOf(XmlNode node, int offset)
        {
            var path = new XmlNodePath(node);
            path.Push(offset);
            return path;
        }
    }

    public static class XmlNodeWrapper
    {
        public static XmlNode LookupChild(XmlNode parent, string name)
        {
            return parent?.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == name);
        }
    }
}
