/*
 * Wraps one CustomToolStrip that the constructor sets up with the given name as its Name and Text,
 * visible, closeable and showing images with text. Plugins add buttons and combo boxes through the
 * Add methods, each of which creates the item, appends it to the strip and returns it so the
 * caller can keep it for a later RemoveToolStripItem call.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TELTATRO.AppKit;
using TELTATRO.CoreKit;
using TELTATRO.PluginAPIKit;
using System.Drawing;

namespace TELTATRO.PluginEngineKit
{
    /// <summary>
    /// A plugin's custom toolbar.
    /// </summary>
    public class PluginCustomToolstrip : ICustomToolstrip
    {
        private CustomToolStrip mToolstrip;

        public CustomToolStrip CustomToolStrip
        {
            get { return mToolstrip; }
        }

        /// <summary>
        /// Returns the strip's own item collection, so it reflects later adds and removals.
        /// </summary>
        public System.Collections.IEnumerable Items
        {
            get { return mToolstrip.Items; }
        }

        public ToolStripButton AddToolStripButton(string name, string imageUrl, EventHandler onClick)
        {
            // A null imageUrl gives a text-only button; otherwise the path is resolved under the
            // "plugins:" scheme and loaded from disk, and a load failure throws before anything is
            // added.
            Image image = imageUrl == null ? null : Image.FromFile(new Url("plugins:" + imageUrl).ToFileSystemPath());

            ToolStripButton button = new ToolStripButton(name,image,onClick);

            mToolstrip.Items.Add(button);
            return button;
        }

        public ToolStripComboBox AddToolStripCombobox(string name)
        {
            var comboBox = new ToolStripComboBox(name);


            mToolstrip.Items.Add(comboBox);

            return comboBox;
        }

        public void RemoveToolStripItem(ToolStripItem item)
        {
            mToolstrip.Items.Remove(item);
        }

        public PluginCustomToolstrip(string name)
        {
            mToolstrip = new CustomToolStrip();

            mToolstrip.Name = name;
            mToolstrip.Text = name;
            mToolstrip.Visible = true;
            mToolstrip.Closeable = true;
            mToolstrip.PreferredItemDisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
        }
    }
}
