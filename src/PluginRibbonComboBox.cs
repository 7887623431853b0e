using System.Windows.Input;

using System.Windows.Controls.Ribbon;

using TELTATRO.PluginAPIKit;

namespace TELTATRO.PluginEngineKit
{
    /// <summary>
    /// Gives plugins a narrow handle on a ribbon combo box: items go into the single gallery
    /// category, and the value is the gallery's selected item.
    /// </summary>
    public class PluginRibbonComboBox : IRibbonComboBox
    {
        #region Public Methods

        /// <summary>
        /// The command and its parameter are accepted but not stored; the command is already
        /// attached to the gallery by the caller.
        /// </summary>
        public PluginRibbonComboBox(RibbonComboBox control, 
                                    ICommand command,
                                    object commandParameter,
                                    RibbonGallery gallery,
                                    RibbonGalleryCategory galleryCategory)
        {
            mParentControl = control;
            mGallery = gallery;
            mGalleryCategory = galleryCategory;
            
        }

        /// <summary>
        /// A combo box built from data has its category bound through ItemsSource, and in WPF
        /// adding directly to Items while ItemsSource is set throws, so the item goes into the
        /// bound list instead.
        /// </summary>
        public void AddComboboxItem(string content)
        {
            if (mParentControl != null)
            {                
                (mGalleryCategory.ItemsSource as System.Collections.IList ?? mGalleryCategory.Items).Add(content);
            }
        }

        public void SetComboboxValue(string content)
        {
            if (mParentControl != null)
            {
                // Setting a string selects it only if an equal item is in the gallery.
                mGallery.SelectedItem = content;
            }
        }

        public string GetComboboxValue()
        {
            // Returns null when nothing is selected.
            if (mParentControl != null && mGallery.SelectedItem != null)
            {
                return mGallery.SelectedItem.ToString();
            }
            return null;
        }

        #endregion
        #region Private Members

        private RibbonComboBox mParentControl;
        private RibbonGallery mGallery;
        private RibbonGalleryCategory mGalleryCategory;

        #endregion
    }
}
