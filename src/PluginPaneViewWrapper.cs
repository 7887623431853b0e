/*
 * Hosts a WinForms control inside a Panel that fills its container, so the host can treat the
 * control as a pane view. SetContent swaps the hosted child and ReleaseContent detaches it, and
 * InnerControl tracks whichever child is current. Name, Visible and ContainsFocus on the pane view
 * are the Panel's own properties. Key routing and command handling decline everything, which
 * leaves keys to the hosted control and commands to the responder chain reached through the
 * parent.
 */
using System.Windows.Forms;

using TELTATRO.AppKit;

namespace TELTATRO.PluginEngineKit
{
    /// <summary>
    /// Hosts an arbitrary WinForms <see cref="Control"/> as an <see cref="IPaneView"/>.
    /// </summary>
    internal sealed class PluginPaneViewWrapper : Panel, IPaneView, IKeyRouter, IResponder, IResponderController
    {
        internal Control InnerControl { get; private set; }

        internal PluginPaneViewWrapper(string name, Control content)
        {
            Name = name;
            Dock = DockStyle.Fill;

            SetContent(content);
        }

        /// <summary>
        /// Does nothing when content is already the hosted child. Otherwise the old child is
        /// removed, without being disposed, before the new one is docked to fill and added. content
        /// must not be null.
        /// </summary>
        internal void SetContent(Control content)
        {
            if (content == InnerControl)
                return;

            if (InnerControl != null)
                Controls.Remove(InnerControl);

            InnerControl = content;

            content.Dock = DockStyle.Fill;
            Controls.Add(content);
        }

        /// <summary>
        /// Detaches the child without disposing it, so the caller keeps ownership. The Parent check
        /// skips removal when the control has already been moved to another container.
        /// </summary>
        internal void ReleaseContent()
        {
            if (InnerControl == null)
                return;

            if (InnerControl.Parent == this)
                Controls.Remove(InnerControl);

            InnerControl = null;
        }

        #region IPaneView Members

        Pane IPaneView.Pane { get; set; }

        string IPaneView.Name
        {
            get { return Name; }
            set { Name = value; }
        }

        bool IPaneView.Visible
        {
            get { return Visible; }
            set { Visible = value; }
        }

        bool IPaneView.ContainsFocus
        {
            get { return ContainsFocus; }
        }

        bool IPaneView.PerformClose()
        {
            Pane pane = ((IPaneView)this).Pane;

            if (pane != null)
            {
                // Break the association before calling PerformClose to avoid recursion
                pane.View = null;
                return pane.PerformClose();
            }

            return true;
        }

        bool IPaneView.Focus()
        {
            // Returns false when nothing is hosted; otherwise returns whatever the hosted
            // control's Focus reports.
            return InnerControl != null && InnerControl.Focus();
        }

        void IPaneView.SelectPrimary()
        {
        }

        void IPaneView.UpdateUI()
        {
        }

        void IPaneView.Select(object argument)
        {
        }

        #endregion IPaneView Members

        #region IKeyRouter Members

        bool IKeyRouter.PostProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Don't intercept anything — let the plugin control handle its own keys
            return false;
        }

        #endregion IKeyRouter Members

        #region IResponder Members

        IResponder IResponder.GetFirstResponder()
        {
            return CommandRouter.GetCurrentResponder(this);
        }

        IResponder IResponder.GetNextResponder()
        {
            // The next responder is searched from the parent upward; with no parent the result is
            // null, which ends the chain here.
            if (Parent != null)
                return CommandRouter.FindResponder(Parent);

            return null;
        }

        void IResponder.UpdateUI()
        {
        }

        #endregion IResponder Members

        #region IResponderController Members

        /// <summary>
        /// Reports every command as not handled.
        /// </summary>
        bool IResponderController.OnCommand(CommandContext cc)
        {
            return false;
        }

        #endregion IResponderController Members
    }
}
