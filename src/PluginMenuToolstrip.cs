/*
 * Adds top-level menus to the menu strip of the application's main root editor and records each
 * one, so that Dispose removes exactly those menus from the shared strip and then refreshes it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TELTATRO.CoreKit;
using TELTATRO.AppKit;
using TELTATRO.PluginAPIKit;


namespace TELTATRO.PluginEngineKit
{
    /// <summary>
    /// A plugin's custom menu bar.
    /// </summary>
    public class PluginMenuToolstrip : IMenuToolstrip, IDisposable
    {
        private MenuStrip mMenuStrip;

        /// <summary>
        /// This initializer runs when the object is built, so the application's primary editor must
        /// already exist at that point.
        /// </summary>
        private Editor mRootEditor = TELTATRO.AppKit.Application.Shared.PrimaryEditor.MainRootEditor;

        private List<ToolStripMenuItem> mMenuList = new List<ToolStripMenuItem>();

        public PluginMenuToolstrip()
        {
           mMenuStrip = mRootEditor.MenuStrip;
        }

        public ToolStripMenuItem AddMenu(string menuTitle)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(menuTitle);
            mMenuStrip.Items.Add(item);
            mMenuList.Add(item);

            return item;
        }

        public void Dispose()
        {
            // Only menus created through AddMenu are removed; other items on the shared strip are
            // left in place.
            foreach (var item in mMenuList)
            {
                mMenuStrip.Items.Remove(item);
            }

            mMenuStrip.Update();
        }
    }
}
