/*
 * Fills the drop-down of a RibbonMenuButton, or of a RibbonSplitButton, which derives from it,
 * handed in by PluginRibbonGroup. The wrapper holds only that control: AddMenuItem and
 * AddSeparator append to its Items in call order and Clear empties them, so a menu can be rebuilt
 * by calling Clear and then adding again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace TELTATRO.PluginEngineKit
{
    public class PluginRibbonMenu : TELTATRO.PluginAPIKit.IRibbonMenu
    {
        private System.Windows.Controls.Ribbon.RibbonMenuButton mMenuButton;

        #region  Ctors
        
        public PluginRibbonMenu(System.Windows.Controls.Ribbon.RibbonMenuButton control)
        {
            mMenuButton = control;
        }

        #endregion

        #region IRibbonMenu Members

        /// <summary>
        /// The label goes to Header and the image, when imagePath is non-empty, to ImageSource; a
        /// null or empty imagePath leaves the item without an icon.
        /// </summary>
        public void AddMenuItem(string label, ICommand command, object commandParameter, string imagePath)
        {
            BitmapImage image = null;

            if (!string.IsNullOrEmpty(imagePath))
            {
                image = new BitmapImage(TELTATRO.PluginEngineKit.PluginRibbon.BuildResourceUri(imagePath));
            }

            var result = new System.Windows.Controls.Ribbon.RibbonMenuItem
            {
                Header = label,
                Command = new PluginCommandWrapper(command),
                CommandParameter = commandParameter,
                ImageSource = image
            };
            mMenuButton.Items.Add(result);
        }

        public void AddSeparator()
        {
            mMenuButton.Items.Add(new System.Windows.Controls.Ribbon.RibbonSeparator());
        }

        public void Clear()
        {
            // Removes separators as well as items, and throws while the button's ItemsSource is in
            // use.
            mMenuButton.Items.Clear();
        }

        #endregion
    }
}
