/*
 * Creates a RibbonTab, adds it to the given ribbon at construction and removes it again on
 * Dispose. Each AddNewRibbonGroup call makes a new group attached to this tab. Groups are not
 * tracked here, so they leave the ribbon along with the tab.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace TELTATRO.PluginEngineKit
{
    public class PluginRibbonTab : TELTATRO.PluginAPIKit.IRibbonTab
    {
        private System.Windows.Controls.Ribbon.Ribbon mParentRibbon;
        private System.Windows.Controls.Ribbon.RibbonTab mTab;
        
        public PluginRibbonTab(string header, System.Windows.Controls.Ribbon.Ribbon ribbon, string keyTip)
        {
            mParentRibbon = ribbon;

            mTab = new System.Windows.Controls.Ribbon.RibbonTab
            {
                Header = header,
                KeyTip = keyTip
            };
            mParentRibbon.Items.Add(mTab);
        }

        #region IRibbonTab Members

        public TELTATRO.PluginAPIKit.IRibbonGroup AddNewRibbonGroup(string header)
        {
            return new PluginRibbonGroup(header, mTab);
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            mParentRibbon.Items.Remove(mTab);
            // After this, a later AddNewRibbonGroup passes null to the PluginRibbonGroup
            // constructor, which throws a NullReferenceException when it adds the group.
            mTab = null;
        }

        #endregion
    }
}
