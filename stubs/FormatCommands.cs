// Stand-in for the host application's format commands (TELTATRO.XmlTextKit): each changes the selected
// text of the box view's XmlDocument as one operation, wrapping it in an element or a span with a
// class or style property, or taking that formatting off again.
using System.Drawing;
using System.Linq;
using TELTATRO.AppKit;

namespace TELTATRO.XmlTextKit
{
    /// <summary>Wraps the selection in the element, or takes it off where the selection has it already.</summary>
    public abstract class FormatToggleCommand : Command
    {
        readonly string[] mTags;

        protected FormatToggleCommand(params string[] tags)
        {
            mTags = tags;
        }

        protected abstract bool IsSet(GenericSelection selection);

        public override void Execute(object target)
        {
            var view = (BoxView)target;
            if (IsSet(view.GenericSelection))
                view.UnwrapSelection(e => mTags.Contains(e.LocalName));
            else
                view.WrapSelection(mTags[0], e => { });
        }
    }

    public class FormatTextBoldCommand : FormatToggleCommand
    {
        public FormatTextBoldCommand() : base("b", "strong") { }

        protected override bool IsSet(GenericSelection selection)
        {
            return selection.IsBold;
        }
    }

    public class FormatTextItalicCommand : FormatToggleCommand
    {
        public FormatTextItalicCommand() : base("i", "em") { }

        protected override bool IsSet(GenericSelection selection)
        {
            return selection.IsItalic;
        }
    }

    public class FormatTextUnderlineCommand : FormatToggleCommand
    {
        public FormatTextUnderlineCommand() : base("u") { }

        protected override bool IsSet(GenericSelection selection)
        {
            return selection.IsUnderline;
        }
    }

    /// <summary>Wraps the selection in a span of the class.</summary>
    public class FormatTextStyleCommand : Command
    {
        public string DefaultArgument { get; set; }
        public bool WrapXml { get; set; }

        public override void Execute(object target)
        {
            string cssClass = DefaultArgument.TrimStart('.');
            ((BoxView)target).WrapSelection("span", e => e.SetAttribute("class", cssClass));
        }
    }

    /// <summary>Takes the spans of the class off the selection; with no class, every inline format.</summary>
    public class FormatTextUnformatCommand : Command
    {
        static readonly string[] Inline = { "span", "b", "strong", "i", "em", "u" };

        public string StyleClass { get; set; }

        public override void Execute(object target)
        {
            ((BoxView)target).UnwrapSelection(e => StyleClass == null
                ? Inline.Contains(e.LocalName)
                : e.LocalName == "span" && e.GetAttribute("class").Split(' ').Contains(StyleClass));
        }
    }

    /// <summary>Wraps the selection in a span that sets one style property.</summary>
    public abstract class FormatStylePropertyCommand : Command
    {
        readonly string mProperty;

        protected FormatStylePropertyCommand(string property)
        {
            mProperty = property;
        }

        protected abstract string Value { get; }

        public override void Execute(object target)
        {
            string value = Value;
            ((BoxView)target).WrapSelection("span", e => e.SetAttribute("style", mProperty + ": " + value));
        }
    }

    public class FormatTextFontFamilyCommand : FormatStylePropertyCommand
    {
        public FormatTextFontFamilyCommand() : base("font-family") { }

        public string DefaultArgument { get; set; }

        protected override string Value
        {
            get { return DefaultArgument; }
        }
    }

    /// <summary>Takes a point size such as "10.5pt".</summary>
    public class FormatTextFontSizeCommand : FormatStylePropertyCommand
    {
        public FormatTextFontSizeCommand() : base("font-size") { }

        public string DefaultArgument { get; set; }

        protected override string Value
        {
            get { return DefaultArgument; }
        }
    }

    public class FormatForeColorCommand : FormatStylePropertyCommand
    {
        public FormatForeColorCommand() : base("color") { }

        public object DefaultArgument { get; set; }

        protected override string Value
        {
            get { return ColorTranslator.ToHtml((Color)DefaultArgument); }
        }
    }

    public class FormatBackColorCommand : FormatStylePropertyCommand
    {
        public FormatBackColorCommand() : base("background-color") { }

        public object DefaultArgument { get; set; }

        protected override string Value
        {
            get { return ColorTranslator.ToHtml((Color)DefaultArgument); }
        }
    }
}
