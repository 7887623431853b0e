/*
 * Wraps a WPF RibbonGroup so plugins can fill it with buttons, menu buttons, split buttons, combo
 * boxes, check boxes and toggle buttons through the IRibbonGroup interface. The constructor
 * creates the group and appends it to the given tab at once. Every Add method then builds one
 * ribbon control and appends it to that group's Items, so controls appear in call order. Each
 * control family has one full overload that does the work, shorter overloads that forward to it
 * with nulls and RibbonIconSize.None, and a data-context overload that builds a bare control for
 * binding. Menu-like controls come back wrapped in PluginRibbonMenu, and combo boxes in
 * PluginRibbonComboBox.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace TELTATRO.PluginEngineKit
{
    /// <summary>
    /// Holds no list of its own: the WPF group's Items collection is the only record of what was
    /// added, so nothing here deduplicates or removes controls.
    /// </summary>
    public class PluginRibbonGroup : TELTATRO.PluginAPIKit.IRibbonGroup
    {
        /// <summary>
        /// Set once from the constructor argument; the group is added to this tab only there.
        /// </summary>
        private System.Windows.Controls.Ribbon.RibbonTab mParentTab;
        /// <summary>
        /// The WPF group that every Add method appends to; it is created in the constructor and
        /// never replaced.
        /// </summary>
        private System.Windows.Controls.Ribbon.RibbonGroup mGroup;

        public PluginRibbonGroup(string header, System.Windows.Controls.Ribbon.RibbonTab ribbonTab)
        {
            mParentTab = ribbonTab;

            // Resources is set from the shared plugin dictionary so that controls added under this
            // group later can resolve styles and templates from it through normal WPF resource
            // lookup.
            mGroup = new System.Windows.Controls.Ribbon.RibbonGroup
            {
                Header = header,
                Resources = PluginResources.PluginRibbonResourceDictionary
            };
            // Adding to the tab here means the group shows as soon as it is constructed, with no
            // separate attach step; a null tab makes this line throw a NullReferenceException.
            mParentTab.Items.Add(mGroup);
        }

        #region IRibbonGroup Members

        /// <summary>
        /// This is the full button overload that the shorter ones forward to. The caller's command
        /// is not set on the button directly but is first wrapped in a PluginCommandWrapper, and
        /// commandParameter is passed through as given.
        /// </summary>
        public Button AddRibbonButton(string label, ICommand command, object commandParameter, string imagePath, TELTATRO.PluginAPIKit.RibbonIconSize size, string toolTipTitle, string toolTipDescription, string keyTip)
        {
            // Stays null when imagePath is null or empty, so no URI is built and no bitmap is
            // created.
            BitmapImage image = null;
            if (!string.IsNullOrEmpty(imagePath))
            {
                // imagePath is turned into a URI by PluginRibbon.BuildResourceUri rather than
                // being used as given.
                image = new BitmapImage(TELTATRO.PluginEngineKit.PluginRibbon.BuildResourceUri(imagePath));
            }

            // Only one image slot is filled, and size chooses which: with Large the image becomes
            // LargeImageSource and SmallImageSource is null, with Small it is the reverse, and
            // with None both are null, so an imagePath passed together with None still builds the
            // bitmap but shows nothing.
            var result = new System.Windows.Controls.Ribbon.RibbonButton
            {
                Label = label,
                Command = new PluginCommandWrapper(command),
                CommandParameter = commandParameter,
                LargeImageSource = (size == TELTATRO.PluginAPIKit.RibbonIconSize.Large ? image : null),
                SmallImageSource = (size == TELTATRO.PluginAPIKit.RibbonIconSize.Small ? image : null),
                ToolTipTitle = toolTipTitle,
                ToolTipDescription = toolTipDescription,
                KeyTip = keyTip
            };
            // Appending puts the button after every control added to this group earlier.
            mGroup.Items.Add(result);

            // The RibbonButton is returned as its Button base class, so the caller can keep
            // changing it after it is already in the group.
            return result;
        }

        public Button AddRibbonButton(string label, ICommand command)
        {
            // The shorter overloads pass RibbonIconSize.None and null for everything else,
            // so the button has no image, tooltip or key tip.
            return AddRibbonButton(label, command, null, null, TELTATRO.PluginAPIKit.RibbonIconSize.None, null, null, null);
        }

        public Button AddRibbonButton(string label, ICommand command, object commandParameter)
        {
            return AddRibbonButton(label, command, commandParameter, null, TELTATRO.PluginAPIKit.RibbonIconSize.None, null, null, null);
        }

        public Button AddRibbonButton(string label, ICommand command, object commandParameter, string imagePath, TELTATRO.PluginAPIKit.RibbonIconSize size)
        {
            return AddRibbonButton(label, command, commandParameter, imagePath, size, null, null, null);
        }

        public Button AddRibbonButton(string label, ICommand command, object commandParameter, string imagePath, TELTATRO.PluginAPIKit.RibbonIconSize size, string toolTipTitle, string toolTipDescription)
        {
            return AddRibbonButton(label, command, commandParameter, imagePath, size, toolTipTitle, toolTipDescription, null);
        }

        /// <summary>
        /// Creates a bare RibbonButton whose only setting is its DataContext. Label, command and
        /// images are not copied from dataContext here, so they can reach the button only through
        /// bindings resolved against that object.
        /// </summary>
        public Button AddRibbonButton(TELTATRO.PluginAPIKit.IRibbonControlData dataContext)
        {
            var button = new System.Windows.Controls.Ribbon.RibbonButton();
            button.DataContext = dataContext;
            mGroup.Items.Add(button);

            return button;
        }

        /// <summary>
        /// Uses the same image and tooltip handling as the button overload but takes no command,
        /// because the entries of this button's drop-down are added through the returned
        /// PluginRibbonMenu.
        /// </summary>
        public TELTATRO.PluginAPIKit.IRibbonMenu AddRibbonMenuButton(string label, string imagePath, TELTATRO.PluginAPIKit.RibbonIconSize size, string toolTipTitle, string toolTipDescription, string keyTip)
        {
            BitmapImage image = null;
            if (!string.IsNullOrEmpty(imagePath))
            {
                image = new BitmapImage(TELTATRO.PluginEngineKit.PluginRibbon.BuildResourceUri(imagePath));
            }

            var ribbonMenuButton = new System.Windows.Controls.Ribbon.RibbonMenuButton
            {
                Label = label,
                LargeImageSource = (size == TELTATRO.PluginAPIKit.RibbonIconSize.Large ? image : null),
                SmallImageSource = (size == TELTATRO.PluginAPIKit.RibbonIconSize.Small ? image : null),
                ToolTipTitle = toolTipTitle,
                ToolTipDescription = toolTipDescription,
                KeyTip = keyTip
            };
            mGroup.Items.Add(ribbonMenuButton);

            // The wrapper holds the same control that was just added, so entries added through it
            // appear in this group.
            return new PluginRibbonMenu(ribbonMenuButton);
        }

        public TELTATRO.PluginAPIKit.IRibbonMenu AddRibbonMenuButton(string label)
        {
            return AddRibbonMenuButton(label, null, TELTATRO.PluginAPIKit.RibbonIconSize.None, null, null, null);
        }
        public TELTATRO.PluginAPIKit.IRibbonMenu AddRibbonMenuButton(string label, string imagePath, TELTATRO.PluginAPIKit.RibbonIconSize size)
        {
            return AddRibbonMenuButton(label, imagePath, size, null, null, null);
        }
        public TELTATRO.PluginAPIKit.IRibbonMenu AddRibbonMenuButton(string label, string imagePath, TELTATRO.PluginAPIKit.RibbonIconSize size, string toolTipTitle, string toolTipDescription)
        {
            return AddRibbonMenuButton(label, imagePath, size, toolTipTitle, toolTipDescription, null);
        }
       
        /// <summary>
        /// ItemsSource is set to the data's collection, so the entries come from
        /// ControlDataCollection. While that collection is non-null, WPF rejects direct changes to
        /// Items, so AddMenuItem, AddSeparator and Clear on the returned menu throw. A null
        /// dataContext throws a NullReferenceException at the ItemsSource line, after DataContext
        /// is set but before the control reaches the group.
        /// </summary>
        public TELTATRO.PluginAPIKit.IRibbonMenu AddRibbonMenuButton(TELTATRO.PluginAPIKit.IRibbonMenuData dataContext)
        {
            var ribbonMenuButton = new System.Windows.Controls.Ribbon.RibbonMenuButton();
            ribbonMenuButton.DataContext = dataContext;
            ribbonMenuButton.ItemsSource = dataContext.ControlDataCollection;
            mGroup.Items.Add(ribbonMenuButton);

            return new PluginRibbonMenu(ribbonMenuButton);

        }

        /// <summary>
        /// Unlike the plain menu button, the split button carries a wrapped command, which runs
        /// from its main part, while its arrow opens the drop-down.
        /// </summary>
        public TELTATRO.PluginAPIKit.IRibbonMenu AddRibbonSplitMenuButton(string label, ICommand command, object commandParameter, string imagePath, TELTATRO.PluginAPIKit.RibbonIconSize size, string toolTipTitle, string toolTipDescription, string keyTip)
        {
            BitmapImage image = null;
            if (!string.IsNullOrEmpty(imagePath))
            {
                image = new BitmapImage(TELTATRO.PluginEngineKit.PluginRibbon.BuildResourceUri(imagePath));
            }

            var ribbonSplitButton = new System.Windows.Controls.Ribbon.RibbonSplitButton
            {
                Label = label,
                Command = new PluginCommandWrapper(command),
                CommandParameter = commandParameter,
                LargeImageSource = (size == TELTATRO.PluginAPIKit.RibbonIconSize.Large ? image : null),
                SmallImageSource = (size == TELTATRO.PluginAPIKit.RibbonIconSize.Small ? image : null),
                ToolTipTitle = toolTipTitle,
                ToolTipDescription = toolTipDescription,
                KeyTip = keyTip
            };
            mGroup.Items.Add(ribbonSplitButton);

            // RibbonSplitButton derives from RibbonMenuButton, so the same PluginRibbonMenu
            // wrapper serves both kinds of drop-down.
            return new PluginRibbonMenu(ribbonSplitButton);
        }

        public TELTATRO.PluginAPIKit.IRibbonMenu AddRibbonSplitMenuButton(string label, ICommand command)
        {
            return AddRibbonSplitMenuButton(label, command, null, null, TELTATRO.PluginAPIKit.RibbonIconSize.None, null, null, null);
        }

        public TELTATRO.PluginAPIKit.IRibbonMenu AddRibbonSplitMenuButton(string label, ICommand command, object commandParameter)
        {
            return AddRibbonSplitMenuButton(label, command, commandParameter, null, TELTATRO.PluginAPIKit.RibbonIconSize.None, null, null, null);
        }

        public TELTATRO.PluginAPIKit.IRibbonMenu AddRibbonSplitMenuButton(string label, ICommand command, object commandParameter, string imagePath, TELTATRO.PluginAPIKit.RibbonIconSize size)
        {
            return AddRibbonSplitMenuButton(label, command, commandParameter, imagePath, size, null, null, null);

        }

        public TELTATRO.PluginAPIKit.IRibbonMenu AddRibbonSplitMenuButton(string label, ICommand command, object commandParameter, string imagePath, TELTATRO.PluginAPIKit.RibbonIconSize size, string toolTipTitle, string toolTipDescription)
        {
            return AddRibbonSplitMenuButton(label, command, commandParameter, imagePath, size, toolTipTitle, toolTipDescription, null);
        }


        /// <summary>
        /// The same ItemsSource rule as the data-context menu button applies: entries come from
        /// ControlDataCollection, not from AddMenuItem on the returned menu.
        /// </summary>
        public TELTATRO.PluginAPIKit.IRibbonMenu AddRibbonSplitMenuButton(TELTATRO.PluginAPIKit.IRibbonMenuData dataContext)
        {
            var ribbonSplitButton = new System.Windows.Controls.Ribbon.RibbonSplitButton();
            ribbonSplitButton.DataContext = dataContext;
            ribbonSplitButton.ItemsSource = dataContext.ControlDataCollection;
            mGroup.Items.Add(ribbonSplitButton);

            return new PluginRibbonMenu(ribbonSplitButton);

        }


        /// <summary>
        /// Builds an editable combo box whose drop-down is a RibbonGallery holding one
        /// RibbonGalleryCategory. The command sits on the gallery, not on the combo box, and the
        /// entries go into the category.
        /// </summary>
        public TELTATRO.PluginAPIKit.IRibbonComboBox AddRibbonCombobox(string label, ICommand command, object commandParameter, string imagePath, TELTATRO.PluginAPIKit.RibbonIconSize size, string toolTipTitle, string toolTipDescription, string keyTip)
        {
            BitmapImage image = null;
            if (!string.IsNullOrEmpty(imagePath))
            {
                image = new BitmapImage(TELTATRO.PluginEngineKit.PluginRibbon.BuildResourceUri(imagePath));
            }

            var ribbonComboBox = new System.Windows.Controls.Ribbon.RibbonComboBox
            {
                Label = label,
                LargeImageSource = (size == TELTATRO.PluginAPIKit.RibbonIconSize.Large ? image : null),
                SmallImageSource = (size == TELTATRO.PluginAPIKit.RibbonIconSize.Small ? image : null),
                ToolTipTitle = toolTipTitle,
                ToolTipDescription = toolTipDescription,
                KeyTip = keyTip,
                IsEditable = true
            };

            // The gallery gets the wrapped command and the parameter, while the category added
            // below starts empty and keeps its default header.
            var gallery = new System.Windows.Controls.Ribbon.RibbonGallery
            {
                Command = new PluginCommandWrapper(command),
                CommandParameter = commandParameter
            };
            ribbonComboBox.Items.Add(gallery);

            var category = new System.Windows.Controls.Ribbon.RibbonGalleryCategory();
            gallery.Items.Add(category);

            mGroup.Items.Add(ribbonComboBox);

            // PluginRibbonComboBox receives the raw command and parameter together with the
            // gallery and category it uses for the entries.
            return new PluginRibbonComboBox(ribbonComboBox, command, commandParameter, gallery, category);
        }

        public TELTATRO.PluginAPIKit.IRibbonComboBox AddRibbonCombobox(string label, ICommand command)
        {
            return AddRibbonCombobox(label, command, null, null, TELTATRO.PluginAPIKit.RibbonIconSize.None, null, null, null);
        }

        public TELTATRO.PluginAPIKit.IRibbonComboBox AddRibbonCombobox(string label, ICommand command, object commandParameter)
        {
            return AddRibbonCombobox(label, command, commandParameter, null, TELTATRO.PluginAPIKit.RibbonIconSize.None, null, null, null);
        }

        public TELTATRO.PluginAPIKit.IRibbonComboBox AddRibbonCombobox(string label, ICommand command, object commandParameter, string imagePath, TELTATRO.PluginAPIKit.RibbonIconSize size)
        {
            return AddRibbonCombobox(label, command, commandParameter, imagePath, size, null, null, null);
        }

        public TELTATRO.PluginAPIKit.IRibbonComboBox AddRibbonCombobox(string label, ICommand command, object commandParameter, string imagePath, TELTATRO.PluginAPIKit.RibbonIconSize size, string toolTipTitle, string toolTipDescription)
        {
            return AddRibbonCombobox(label, command, commandParameter, imagePath, size, toolTipTitle, toolTipDescription, null);
        }

        /// <summary>
        /// The command comes from dataContext.Command, set wrapped on the gallery without a
        /// CommandParameter, and the entries come from ControlDataCollection bound to the category.
        /// Unlike the full overload, this one calls PluginResources.SetComboBoxStyle, collapses the
        /// category header, and passes null command and parameter to PluginRibbonComboBox, while
        /// the gallery still holds the command.
        /// </summary>
        public TELTATRO.PluginAPIKit.IRibbonComboBox AddRibbonCombobox(TELTATRO.PluginAPIKit.IRibbonMenuData dataContext)
        {
            var ribbonComboBox = new System.Windows.Controls.Ribbon.RibbonComboBox();
            ribbonComboBox.DataContext = dataContext;
            ribbonComboBox.IsEditable = true;
            PluginResources.SetComboBoxStyle(ribbonComboBox);
            
            var gallery = new System.Windows.Controls.Ribbon.RibbonGallery();
            gallery.Command = new PluginCommandWrapper(dataContext.Command);
            ribbonComboBox.Items.Add(gallery);
            
            var category = new System.Windows.Controls.Ribbon.RibbonGalleryCategory();
            category.ItemsSource = dataContext.ControlDataCollection;
            category.HeaderVisibility = Visibility.Collapsed;
            gallery.Items.Add(category);
            
            mGroup.Items.Add(ribbonComboBox);

            return new PluginRibbonComboBox(ribbonComboBox, null, null, gallery, category);
        }

        /// <summary>
        /// Check boxes take no image or size. Otherwise they follow the same pattern: the command
        /// is wrapped and the control is appended to the group.
        /// </summary>
        public System.Windows.Controls.CheckBox AddRibbonCheckbox(string label, ICommand command, object commandParameter, string toolTipTitle, string toolTipDescription, string keyTip)
        {
            var checkbox = new System.Windows.Controls.Ribbon.RibbonCheckBox
            {
                Label = label,
                Command = new PluginCommandWrapper(command),
                CommandParameter = commandParameter,
                ToolTipTitle = toolTipTitle,
                ToolTipDescription = toolTipDescription,
                KeyTip = keyTip
            };

            mGroup.Items.Add(checkbox);
            return checkbox;
        }

        public System.Windows.Controls.CheckBox AddRibbonCheckbox(string label, ICommand command)
        {
            return AddRibbonCheckbox(label, command, null, null, null, null);
        }

        public System.Windows.Controls.CheckBox AddRibbonCheckbox(string label, ICommand command, object commandParameter)
        {
            return AddRibbonCheckbox(label, command, commandParameter, null, null, null);
        }

        public System.Windows.Controls.CheckBox AddRibbonCheckbox(string label, ICommand command, object commandParameter, string toolTipTitle, string toolTipDescription)
        {
            return AddRibbonCheckbox(label, command, commandParameter, toolTipTitle, toolTipDescription, null);
        }

        /// <summary>
        /// As with the other data-context overloads, only DataContext is set before the check box
        /// is appended.
        /// </summary>
        public System.Windows.Controls.CheckBox AddRibbonCheckbox(TELTATRO.PluginAPIKit.IRibbonControlData dataContext)
        {
            var checkbox = new System.Windows.Controls.Ribbon.RibbonCheckBox();
            checkbox.DataContext = dataContext;
            mGroup.Items.Add(checkbox);
            return checkbox;

        }


        /// <summary>
        /// Uses the same image choice by size as the plain button. RibbonToggleButton is returned
        /// as its ToggleButton base, so the caller can read or set its checked state.
        /// </summary>
        public ToggleButton AddRibbonToggleButton(string label, ICommand command, object commandParameter, string imagePath, TELTATRO.PluginAPIKit.RibbonIconSize size, string toolTipTitle, string toolTipDescription, string keyTip)
        {
            BitmapImage image = null;
            if (!string.IsNullOrEmpty(imagePath))
            {
                image = new BitmapImage(TELTATRO.PluginEngineKit.PluginRibbon.BuildResourceUri(imagePath));
            }

            var ribbonToggleButton = new System.Windows.Controls.Ribbon.RibbonToggleButton
            {
                Label = label,
                Command = new PluginCommandWrapper(command),
                CommandParameter = commandParameter,
                LargeImageSource = (size == TELTATRO.PluginAPIKit.RibbonIconSize.Large ? image : null),
                SmallImageSource = (size == TELTATRO.PluginAPIKit.RibbonIconSize.Small ? image : null),
                ToolTipTitle = toolTipTitle,
                ToolTipDescription = toolTipDescription,
                KeyTip = keyTip
            };
            mGroup.Items.Add(ribbonToggleButton);

            return ribbonToggleButton;
        }

        public ToggleButton AddRibbonToggleButton(string label, ICommand command)
        {
            return AddRibbonToggleButton(label, command, null, null, TELTATRO.PluginAPIKit.RibbonIconSize.None, null, null, null);
        }

        public ToggleButton AddRibbonToggleButton(string label, ICommand command, object commandParameter)
        {
            return AddRibbonToggleButton(label, command, commandParameter, null, TELTATRO.PluginAPIKit.RibbonIconSize.None, null, null, null);
    }

        public ToggleButton AddRibbonToggleButton(string label, ICommand command, object commandParameter, string imagePath, TELTATRO.PluginAPIKit.RibbonIconSize size)
        {
            return AddRibbonToggleButton(label, command, commandParameter, imagePath, size, null, null, null);
        }

        public ToggleButton AddRibbonToggleButton(string label, ICommand command, object commandParameter, string imagePath, TELTATRO.PluginAPIKit.RibbonIconSize size, string toolTipTitle, string toolTipDescription)
        {
            return AddRibbonToggleButton(label, command, commandParameter, imagePath, size, toolTipTitle, toolTipDescription, null);
        }

        /// <summary>
        /// Builds a bare toggle button that carries only its DataContext.
        /// </summary>
        public ToggleButton AddRibbonToggleButton(TELTATRO.PluginAPIKit.IRibbonControlData dataContext)
        {
            var ribbonToggleButton = new System.Windows.Controls.Ribbon.RibbonToggleButton();
            ribbonToggleButton.DataContext = dataContext;
            mGroup.Items.Add(ribbonToggleButton);

            return ribbonToggleButton;

        }

        #endregion
    }
}
