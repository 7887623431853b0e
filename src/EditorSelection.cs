/*
 * Exposes the formatting and text of a BoxView selection to plugins. Read members report the
 * selection's current bold, italic, style, font and colors. Each change method hands a formatting
 * command, together with the view and this object, to the editor's TryInvokeInMainThread. The
 * change methods share one pattern: save the view's TrackChanges, set it to this object's
 * TrackChange flag, run the command, put the saved value back in a finally block, and then call
 * UpdateTrackChange. The members that check mXmlEditor return false, null or NaN when the box
 * view's editor is not an XmlEditor. GetForeColor, GetBackColor, GetText, ReplaceText and
 * SetSelectionLength have no such check.
 */
using System;
using System.Collections.Generic;
using TELTATRO.AppKit;
using TELTATRO.ControlsKit;
using System.Xml;
using TELTATRO.CoreKit;
using System.Drawing;
using TELTATRO.XmlEditorKit;
using TELTATRO.XmlTextKit;
using TELTATRO.PluginAPIKit;
using TELTATRO.XmlKit;


namespace TELTATRO.PluginEngineKit
{
    public class EditorSelection:ISelection
    {
        /// <summary>
        /// This stays null when the view is null or its editor is not an XmlEditor, and the guarded
        /// members test it before touching the view.
        /// </summary>
        XmlEditor mXmlEditor;
        BoxView mParentBoxView;
        /// <summary>
        /// During each change the view's own TrackChanges takes this value, and when it is true
        /// UpdateTrackChange signals the edit afterwards.
        /// </summary>
        bool mTrackChange;

        public EditorSelection( BoxView boxView )
        {
            if (boxView != null)
            {
                mXmlEditor = boxView.Editor as XmlEditor;
                mParentBoxView = boxView;
            }


			// Tracking is on unless a caller sets TrackChange to false.
			mTrackChange = true;
        }

        public bool TrackChange
        {
            get { return mTrackChange; }
            set { mTrackChange = value; }
        }

        public bool IsUnderlined
        {
            get
            {
                bool isUnderlined = false;
                if (mXmlEditor != null)
                {
                    // Convert.ToBoolean turns a null value into false, so an unknown state reads
                    // as not underlined. IsItalic and IsBold work the same way.
                    isUnderlined = Convert.ToBoolean(mParentBoxView.GenericSelection.IsUnderline);
                }
                return isUnderlined;
            }
        }

        public bool IsItalic
        {
            get
            {
                bool isItalic = false;
                if (mXmlEditor != null)
                {
                    isItalic = Convert.ToBoolean(mParentBoxView.GenericSelection.IsItalic);
                }
                return isItalic;
            }
        }

        public bool IsBold
        {
            get
            {
                bool isBold = false;
                if (mXmlEditor != null)
                {
                    isBold = Convert.ToBoolean(mParentBoxView.GenericSelection.IsBold);
                }
                return isBold;
            }
        }

        public bool FormatStyle(string styleClass)
        {
            bool result = false;
            if (mXmlEditor != null)
            {
                // A copy of the selection is taken before the command runs, so it can be put back
                // afterwards. It is null when the view has no selection.
                BoxSelection currentBoxSelection = mParentBoxView.BoxSelection != null ? mParentBoxView.BoxSelection.Clone() : null;
                bool trackChangesOldVal = mParentBoxView.TrackChanges;
                mParentBoxView.TrackChanges = mTrackChange;

                try
                {
                    this.mXmlEditor.TryInvokeInMainThread(
                        this.mParentBoxView,
                        this,
                        new FormatTextStyleCommand() 
                        { 
                        DefaultArgument = styleClass, 
                        WrapXml = true
                        }
                        );
                }
                finally
                {
                    // Restoring in finally keeps the view's own tracking setting intact even when
                    // the command throws. The exception still propagates, because this method has
                    // no catch.
                    mParentBoxView.TrackChanges = trackChangesOldVal;
                }

                //Make sure to restore the entire selection when the SpanBox is created only.
                if (currentBoxSelection != null && mParentBoxView.BoxSelection != null 
                    && mParentBoxView.BoxSelection.PrimaryFromPath != null 
                    && currentBoxSelection.PrimaryFromPath.Compare(mParentBoxView.BoxSelection.PrimaryFromPath) == PathRelation.Child)
                {
                    mParentBoxView.SetSelection(currentBoxSelection);
                }

                UpdateTrackChange();
                // True means the invoke call returned without throwing. It does not check that any
                // text was actually styled.
                result = true;
            }
            return result;

        }

        public bool RemoveFormatStyle(string styleClass)
        {
            bool result = false;
            if (mXmlEditor != null)
            {
                // A blank class is passed on as null. Otherwise leading dots are stripped, so
                // ".note" and "..note" both become "note".
                if (styleClass.IsNullOrWhiteSpace())
                {
                    styleClass = null;
                }
                else
                {
                    styleClass = styleClass.TrimStart('.');
                }

                bool trackChangesOldVal = mParentBoxView.TrackChanges;
                mParentBoxView.TrackChanges = mTrackChange;
                try
                {
                    this.mXmlEditor.TryInvokeInMainThread(
                        this.mParentBoxView,
                        this,
                        new FormatTextUnformatCommand()
                        {
                            StyleClass = styleClass
                        }
                        );
                        // The result is set only after the invoke returns, and an exception
                        // reaches the caller after TrackChanges is restored.
                        result = true;
                }
                finally
                {
                    mParentBoxView.TrackChanges = trackChangesOldVal;
                }
                UpdateTrackChange();
            }
            return result;

        }

        public string GetStyle()
        {
            if (mXmlEditor != null)
            {
                object style;
                // Preference order: the primary span box's style, then the primary same-depth
                // block box's style, then GenericSelection.TagAndClass. A null style gives an
                // empty string, while null means there is no XmlEditor.
                if (mParentBoxView.BoxSelection.PrimarySpanBox != null)
                {
                    style = mParentBoxView.BoxSelection.PrimarySpanBox.StyleName;
                }
                else if (mParentBoxView.BoxSelection.PrimarySameDepthBlockBox != null)
                {
                    style = mParentBoxView.BoxSelection.PrimarySameDepthBlockBox.StyleName;
                }
                else
                {
                    style = mParentBoxView.GenericSelection.TagAndClass;
                }
                return style != null ? style.ToString() : string.Empty; 
            }
            return null;
        }

        public bool ChangeFontFamily(string font)
        {
            bool result = false;
            if (mXmlEditor != null)
            {
                // Any failure of the command is swallowed and the method returns false. In that
                // case TrackChanges is still put back to the saved value.
                try
                {
                    bool trackChangesOldVal = mParentBoxView.TrackChanges;
                    mParentBoxView.TrackChanges = mTrackChange;

                    try
                    {
                        this.mXmlEditor.TryInvokeInMainThread(
                            this.mParentBoxView,
                            this, 
                            new FormatTextFontFamilyCommand()
                            {
                                DefaultArgument = font
                            }
                        );
                        result = true; 
                    }
                    finally
                    {
                        mParentBoxView.TrackChanges = trackChangesOldVal;
                    }
                	// UpdateTrackChange runs inside the outer try, so if it throws after result
                	// was set, the exception is swallowed and true is still returned.
                	UpdateTrackChange();
                }
                catch
                {
                }
            }
            return result;
        }

        public string GetFontFamily()
        {
            if (mXmlEditor != null)
            {
                // The font family comes from GenericSelection.FontFamily as a string.
                return mParentBoxView.GenericSelection.FontFamily.ToString();
            }

            return null;
        }

        public bool ChangeFontSize(float size)
        {
            bool result = false;
            if (mXmlEditor != null)
            {
                try
                {
                    bool trackChangesOldVal = mParentBoxView.TrackChanges;
                    mParentBoxView.TrackChanges = mTrackChange;
                    // The size is sent as a CSS-style point length, so 10.5 becomes "10.5pt".
                    string pointSize = size.ToString(System.Globalization.CultureInfo.InvariantCulture) + "pt";

                    try
                    {
                        this.mXmlEditor.TryInvokeInMainThread(
                            this.mParentBoxView,
                            this, 
                            new FormatTextFontSizeCommand()
                            {
                                DefaultArgument = pointSize
                            }
                        );
                            result = true;
                    }
                    finally
                    {
                        mParentBoxView.TrackChanges = trackChangesOldVal;
                    }

                	// As in ChangeFontFamily, a failure here is swallowed after result may already
                	// be true.
                	UpdateTrackChange();
                }
                catch
                {
                }
            }
            return result;
        }

        public float GetFontSize()
        {
            if (mXmlEditor != null)
            {
                // The selection's FontStyleSize is wrapped in a Value with Unit.Point and its
                // NumberValue is returned. NaN stands for no XmlEditor, so callers should test it
                // with float.IsNaN.
                return new Value(mParentBoxView.GenericSelection.FontStyleSize, Unit.Point).NumberValue;
            }

            return float.NaN;
        }

        /// <summary>
        /// Unlike the font and color setters, this method does not catch exceptions. Only the
        /// TrackChanges restore is guaranteed. Italicize and Underline follow the same shape.
        /// </summary>
        public bool Bold()
        {
            bool result = false;
            if (mXmlEditor != null)
            {
                bool trackChangesOldVal = mParentBoxView.TrackChanges;
                mParentBoxView.TrackChanges = mTrackChange;

                try
                {
                    this.mXmlEditor.TryInvokeInMainThread(
                        this.mParentBoxView,
                        this, 
                        new FormatTextBoldCommand()
                    );
                    result = true;
                }
                finally
                {
                    mParentBoxView.TrackChanges = trackChangesOldVal;
                }

       			UpdateTrackChange();
            }
            return result;
        }

        public bool Italicize()
        {
            bool result = false;
            if (mXmlEditor != null)
            {
                bool trackChangesOldVal = mParentBoxView.TrackChanges;
                mParentBoxView.TrackChanges = mTrackChange;

                try
                {
                    this.mXmlEditor.TryInvokeInMainThread(
                        this.mParentBoxView,
                        this, 
                        new FormatTextItalicCommand()
                    );
                    result = true;
                }
                finally
                {
                    mParentBoxView.TrackChanges = trackChangesOldVal;
                }
            	// UpdateTrackChange runs only after the command returns normally.
            	UpdateTrackChange();
            }
            return result;
        }


        public bool Underline()
        {
            bool result = false;
            if (mXmlEditor != null)
            {
                bool trackChangesOldVal = mParentBoxView.TrackChanges;
                mParentBoxView.TrackChanges = mTrackChange;

                try
                {
                    this.mXmlEditor.TryInvokeInMainThread(
                        this.mParentBoxView,
                        this, 
                        new FormatTextUnderlineCommand()
                    );
                    result = true;
                }
                finally
                {
                    mParentBoxView.TrackChanges = trackChangesOldVal;
                }

            	UpdateTrackChange();
            }
            return result;
        }

        public bool ChangeForeColor(Color color)
        {
            bool result = false;
            if (mXmlEditor != null)
            {
                try
                {
                    bool trackChangesOldVal = mParentBoxView.TrackChanges;
                    mParentBoxView.TrackChanges = mTrackChange;

                    try
                    {
                        this.mXmlEditor.TryInvokeInMainThread(
                            this.mParentBoxView,
                            this, 
                            new FormatForeColorCommand()
                            {
                                DefaultArgument = color
                            }
                        );
                    
                        result = true;
                    }
                    finally
                    {
                        mParentBoxView.TrackChanges = trackChangesOldVal;
                    }
                	// Exceptions from the command or from UpdateTrackChange are swallowed. The
                	// result is false only when the invoke itself did not return.
                	UpdateTrackChange();
                }
                catch
                {
                }
            }
            return result;
        }

        public Color GetForeColor()
        {
            // There is no editor check here, and the cast requires GenericSelection.ForeColor to
            // hold a Color. GetBackColor has the same requirement.
            return (Color)mParentBoxView.GenericSelection.ForeColor;
        }

        public bool ChangeBackColor(Color color)
        {
            bool result = false;
            if (mXmlEditor != null)
            {
                try
                {
                    bool trackChangesOldVal = mParentBoxView.TrackChanges;
                    mParentBoxView.TrackChanges = mTrackChange;

                    try
                    {
                        this.mXmlEditor.TryInvokeInMainThread(
                            this.mParentBoxView,
                            this, 
                            new FormatBackColorCommand()
                            {
                                DefaultArgument = color
                            }
                        );
                        result = true;
                    }
                    finally
                    {
                        mParentBoxView.TrackChanges = trackChangesOldVal;
                    }

                	UpdateTrackChange();
                }
                catch
                {
                }
            }
            return result;
        }

        public Color GetBackColor()
        {
            return (Color)mParentBoxView.GenericSelection.BackColor;
        }

        public string GetText()
        {
            // A non-empty table selection takes priority and is copied as table text. Otherwise
            // the plain selected text is returned.
            if (!mParentBoxView.TableSelection.IsEmpty)
            {
            	return mParentBoxView.CopyTableTextSelection(mParentBoxView.TableSelection);
            }
            else
            {
            	return mParentBoxView.GetSelectedText(false);
            }
        }

        public IList<XmlNode> GetXmlNodeList()
        {
            IList<XmlNode> xmlNodes = new List<XmlNode>();
            if (mParentBoxView != null)
            {
                // Inside a text box with at least as many boxes as block boxes, the source node of
                // each box is returned. For example, three inline boxes within one block give
                // three nodes. Otherwise one node per block box is returned, and the list is empty
                // when there is no view.
                if (mParentBoxView.BoxSelection.IsInTextBox && mParentBoxView.BoxSelection.Boxes.Count >= mParentBoxView.BoxSelection.BlockBoxes.Count)
                {
                    foreach (var item in mParentBoxView.BoxSelection.Boxes)
                    {
                        xmlNodes.Add(item.SourceNode);
                    }
                }
                else
                {
                    foreach (var item in mParentBoxView.BoxSelection.BlockBoxes)
                    {
                        xmlNodes.Add(item.SourceNode);
                    }
                }
            }

            return xmlNodes;
        }

        public bool ReplaceText(string value)
        {
            bool result = false;
            // There is no editor check. Any exception, including one caused by a missing view,
            // gives false.
            try
            {
                bool trackChangesOldVal = mParentBoxView.TrackChanges;
                mParentBoxView.TrackChanges = mTrackChange;

                try
                {
                    // Assigning SelectedText replaces the selected content with the new value.
                    this.mParentBoxView.SelectedText = value;
                    result = true;
                }
                finally
                {
                    mParentBoxView.TrackChanges = trackChangesOldVal;
                }
                UpdateTrackChange();
            }
            catch
            {
            }
            
            return result;
        }

        public void SetSelectionLength(int targetLen)
        {
			// Positions are character offsets measured from the document element, so both ends of
			// the selection share one frame of reference.
			XmlNode refNode = mParentBoxView.CurrentXmlDocument.DocumentElement;
			int toPos = mParentBoxView.BoxSelection.PrimaryToPath.ToCharacterToPosition(refNode).Position;
			int fromPos = mParentBoxView.BoxSelection.PrimaryFromPath.ToCharacterFromPosition(refNode).Position;
			// Newlines are removed before counting, so line breaks inside the selection do not
			// count toward its length.
			int len = mParentBoxView.GetSelectedText(false).Replace("\n", string.Empty).Length;

			int diff = 0;
			int newPos = 0;
			XmlNodePath targetBasePath, targetPath;

			// The earlier end stays fixed as the base and the later end moves. A selection made
			// backwards is handled the same way, and an empty selection (equal positions) takes
			// the else branch.
			if (toPos > fromPos)
			{
				targetBasePath = mParentBoxView.BoxSelection.PrimaryFromPath;
				targetPath = mParentBoxView.BoxSelection.PrimaryToPath.Clone();
			}
			else
			{
				targetBasePath = mParentBoxView.BoxSelection.PrimaryToPath;
				targetPath = mParentBoxView.BoxSelection.PrimaryFromPath.Clone();
			}

			// Example: from 10 to 15 with "hello" selected gives len 5. A target of 8 gives diff 3
			// and newPos 18, while a target of 2 gives diff 3 and newPos 12.
			if (len < targetLen)
			{
				diff = targetLen - len;
				newPos = targetPath.ToCharacterToPosition(refNode).Position + diff;
			}
			else
			{
				diff = len - targetLen;
				newPos = targetPath.ToCharacterToPosition(refNode).Position - diff;
			}

			// The shifted offset is turned back into a node path, and the new BoxSelection runs
			// from the fixed base to that path in the current layout.
			targetPath = new XmlPosition(mParentBoxView.CurrentXmlDocument, newPos).ToNodePath(true);
			BoxSelection boxSelection = new BoxSelection(mParentBoxView.CurrentLayout, targetBasePath, targetPath);

			mParentBoxView.SetSelection(boxSelection);
        }

        /// <summary>
        /// This has an effect only when tracking is on: it flags the split editor's code editor for
        /// reload and raises the view's content-changed notification. It is called after
        /// TrackChanges has been restored.
        /// </summary>
        void UpdateTrackChange()
        {
            if (mTrackChange)
            {
                (mXmlEditor.SplitEditorController as XmlSplitEditorController).ShouldReloadCodeEditor = true;
                mParentBoxView.OnContentChanged();
            }
        }
    }
}
