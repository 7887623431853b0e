/*
 * Adapts a CustomToolBar to the plugin-facing ICustomToolBar, so plugins can add ribbon buttons,
 * menu buttons, split buttons, editable combo boxes, check boxes, toggle buttons and separators.
 * Most control kinds come in two forms. Property-based overloads narrow down to one full method
 * that sets the label, wrapped command, icon, tooltip and key tip. A data overload instead assigns
 * a plugin-supplied object as DataContext. Every control is appended to the end of the toolbar's
 * Items, so controls appear in call order. The constructor first merges the shared plugin resource
 * dictionary into the toolbar, so styles looked up by key resolve for the children.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Windows.Input;

using System.Windows.Controls.Ribbon;

using TELTATRO.PluginAPIKit;
using TELTATRO.XmlTextWpfKit;


namespace TELTATRO.PluginEngineKit
{
    /// <summary>
    /// Holds no state besides the wrapped toolbar. Menu-type controls are returned inside
    /// PluginRibbonMenu or PluginRibbonComboBox wrappers. Buttons, check boxes and toggle buttons
    /// are returned as the WPF controls themselves, so callers can change them afterwards.
    /// </summary>
    public class PluginToolBar : ICustomToolBar
    {
        #region Public Methods

        /// <summary>
        /// Merges the dictionary before any control is added, so keyed styles are reachable from
        /// each child. The merged object is the single shared instance held by PluginResources.
        /// </summary>
        public PluginToolBar(CustomToolBar toolBar)
        {
            _toolBar = toolBar;

            _toolBar.Resources.MergedDictionaries.Add(
                PluginResources.PluginRibbonResourceDictionary);
        }
        
        /// <summary>
        /// Full button overload that all the shorter ones delegate to. A null or empty imagePath
        /// leaves imageSource null. Any other path goes through PluginRibbon.BuildResourceUri and
        /// is loaded as a BitmapImage. The size decides which slot receives the image: Large fills
        /// only LargeImageSource and Small only SmallImageSource. None fills neither, so imagePath
        /// "open.png" with size None gives a button with no icon.
        /// </summary>
        public Button AddButton(string label, 
                                ICommand command, 
                                object commandParameter, 
                                string imagePath,
                                RibbonIconSize size,
                                string toolTipTitle,
                                string toolTipDescription,
                                string keyTip)
        {
            BitmapImage imageSource = null;
            if (!string.IsNullOrEmpty(imagePath))
            {
                imageSource = 
                    new BitmapImage(PluginRibbon.BuildResourceUri(imagePath));
            }
            
            //The PluginCommandWrapper transfers the requerySuggested events from 
            //the plugin ICommand interface to the internal ICommand interface
            RibbonButton button = new RibbonButton
            {
                Label = label,
                Command = new PluginCommandWrapper(command),
                CommandParameter = commandParameter,
                LargeImageSource = (size == RibbonIconSize.Large)
                                       ? imageSource
                                       : null,
                SmallImageSource = (size == RibbonIconSize.Small)
                                       ? imageSource
                                       : null,
                ToolTipTitle = toolTipTitle,
                ToolTipDescription = toolTipDescription,
                KeyTip = keyTip,
                DataContext = null
            };
            // DataContext was set to null as a local value, which overrides the DataContext the
            // button would otherwise inherit from the toolbar. Any binding on this button
            // therefore resolves against null, not against the toolbar's object.
            _toolBar.Items.Add(button);

            // RibbonButton derives from Button, so the caller gets the live control and can adjust
            // it later.
            return button;
        }

        /// <summary>
        /// Passes null for the image, tooltip and key tip and RibbonIconSize.None, so the button
        /// carries only its label and wrapped command.
        /// </summary>
        public Button AddButton(string label, ICommand command)
        {
            return AddButton(label, command, null, null, RibbonIconSize.None, 
                                   null, null, null);
        }

        /// <summary>
        /// Same as the two-argument form, but keeps the command parameter.
        /// </summary>
        public Button AddButton(string label, ICommand command, object commandParameter)
        {
            return AddButton(label, command, commandParameter, null, RibbonIconSize.None, 
                                   null, null, null);
        }

        /// <summary>
        /// Adds an icon; the tooltip and key tip stay null.
        /// </summary>
        public Button AddButton(string label, 
                                ICommand command, 
                                object commandParameter, 
                                string imagePath, 
                                RibbonIconSize size)
        {
            return AddButton(label, command, commandParameter, imagePath, size, 
                                   null, null, null);
        }

        /// <summary>
        /// Sets everything except the key tip.
        /// </summary>
        public Button AddButton(string label, 
                                ICommand command, 
                                object commandParameter, 
                                string imagePath, 
                                RibbonIconSize size, 
                                string toolTipTitle, 
                                string toolTipDescription)
        {
            return AddButton(label, command, commandParameter, imagePath, size, 
                         toolTipTitle, toolTipDescription, null);
        }

        /// <summary>
        /// Data overload: only DataContext is assigned; no label, command or image is set in code.
        /// dataContext is not dereferenced here, so null is accepted and simply leaves the button
        /// with a null context.
        /// </summary>
        public Button AddButton(IRibbonControlData dataContext)
        {
            RibbonButton button = new RibbonButton { DataContext = dataContext };
            _toolBar.Items.Add(button);

            return button;
        }

        /// <summary>
        /// Full menu button overload. It takes no command and the code sets none; the drop-down is
        /// filled through the returned IRibbonMenu. Icon choice follows the same Large/Small/None
        /// rule as AddButton.
        /// </summary>
        public IRibbonMenu AddMenuButton(string label, 
                                         string imagePath, 
                                         RibbonIconSize size,
                                         string toolTipTitle,
                                         string toolTipDescription,
                                         string keyTip)
        {
            BitmapImage imageSource = null;
            if (!string.IsNullOrEmpty(imagePath))
            {
                imageSource = 
                    new BitmapImage(PluginRibbon.BuildResourceUri(imagePath));
            }

            RibbonMenuButton menuButton = new RibbonMenuButton
            {
                Label = label,
                LargeImageSource = (size == RibbonIconSize.Large)
                                       ? imageSource
                                       : null,
                SmallImageSource = (size == RibbonIconSize.Small)
                                       ? imageSource
                                       : null,
                ToolTipTitle = toolTipTitle,
                ToolTipDescription = toolTipDescription,
                KeyTip = keyTip,
                DataContext = null
            };
            _toolBar.Items.Add(menuButton);

            // The menu button is already in the toolbar when it is wrapped, so the wrapper refers
            // to a control that is already in place.
            return new PluginRibbonMenu(menuButton);
        }

        public IRibbonMenu AddMenuButton(string label)
        {
            // Label only: no image, tooltip or key tip.
            return AddMenuButton(label, null, RibbonIconSize.None, null, null, null);
        }

        public IRibbonMenu AddMenuButton(string label, string imagePath, RibbonIconSize size)
        {
            // Adds an icon without a tooltip or key tip.
            return AddMenuButton(label, imagePath, size, null, null, null);
        }

        public IRibbonMenu AddMenuButton(string label, 
                                         string imagePath, 
                                         RibbonIconSize size, 
                                         string toolTipTitle, 
                                         string toolTipDescription)
        {
            // Sets everything except the key tip.
            return AddMenuButton(label, imagePath, size, 
                                 toolTipTitle, toolTipDescription, null);
        }

        /// <summary>
        /// ItemsSource is bound to dataContext.ControlDataCollection, so the drop-down lists that
        /// collection's entries. A null dataContext throws NullReferenceException when
        /// ControlDataCollection is read, before anything reaches the toolbar. Because ItemsSource
        /// is in use, WPF refuses direct additions to this button's Items.
        /// </summary>
        public IRibbonMenu AddMenuButton(IRibbonMenuData dataContext)
        {
            RibbonMenuButton menuButton = new RibbonMenuButton
            {
                DataContext = dataContext,
                ItemsSource = dataContext.ControlDataCollection
            };
           
            _toolBar.Items.Add(menuButton);
            return new PluginRibbonMenu(menuButton);
        }

        /// <summary>
        /// Split button overload: unlike a plain menu button, it carries a wrapped command and
        /// parameter for its button part, while its drop-down is filled through the returned
        /// IRibbonMenu. The icon follows the Large/Small/None rule, and DataContext is cleared
        /// locally as it is on plain buttons.
        /// </summary>
        public IRibbonMenu AddSplitMenuButton(string label, 
                                              ICommand command, 
                                              object commandParameter, 
                                              string imagePath, 
                                              RibbonIconSize size, 
                                              string toolTipTitle, 
                                              string toolTipDescription,
                                              string keyTip)
        {
            BitmapImage imageSource = null;
            if (!string.IsNullOrEmpty(imagePath))
            {
                imageSource = 
                    new BitmapImage(PluginRibbon.BuildResourceUri(imagePath));
            }

            RibbonSplitButton menuButton = new RibbonSplitButton
            {
                Label = label,
                Command = new PluginCommandWrapper(command),
                CommandParameter = commandParameter,
                LargeImageSource = (size == RibbonIconSize.Large)
                                       ? imageSource
                                       : null,
                SmallImageSource = (size == RibbonIconSize.Small)
                                       ? imageSource
                                       : null,
                ToolTipTitle = toolTipTitle,
                ToolTipDescription = toolTipDescription,
                KeyTip = keyTip,
                DataContext = null
            };
            _toolBar.Items.Add(menuButton);

            return new PluginRibbonMenu(menuButton);
        }

        public IRibbonMenu AddSplitMenuButton(string label, ICommand command)
        {
            // No parameter, image, tooltip or key tip.
            return AddSplitMenuButton(label, command, null, null, RibbonIconSize.None, 
                                              null, null, null);
        }

        public IRibbonMenu AddSplitMenuButton(string label, ICommand command, object commandParameter)
        {
            // Keeps the command parameter; still no image, tooltip or key tip.
            return AddSplitMenuButton(label, command, commandParameter, null, RibbonIconSize.None, 
                                              null, null, null);
        }

        public IRibbonMenu AddSplitMenuButton(string label,
                                              ICommand command, 
                                              object commandParameter, 
                                              string imagePath, 
                                              RibbonIconSize size)
        {
            // Adds an icon without a tooltip or key tip.
            return AddSplitMenuButton(label, command, commandParameter, imagePath, size, 
                                              null, null, null);
        }

        public IRibbonMenu AddSplitMenuButton(string label, 
                                              ICommand command, 
                                              object commandParameter, 
                                              string imagePath, 
                                              RibbonIconSize size, 
                                              string toolTipTitle, 
                                              string toolTipDescription)
        {
            // Sets everything except the key tip.
            return AddSplitMenuButton(label, command, commandParameter, imagePath, size, 
                                      toolTipTitle, toolTipDescription, null);
        }

        /// <summary>
        /// Same binding as the data-bound AddMenuButton, but on a RibbonSplitButton. No command is
        /// assigned in code here, and a null dataContext throws before anything is added.
        /// </summary>
        public IRibbonMenu AddSplitMenuButton(IRibbonMenuData dataContext)
        {
            RibbonSplitButton menuButton = new RibbonSplitButton
            {
                DataContext = dataContext,
                ItemsSource = dataContext.ControlDataCollection
            };
           
            _toolBar.Items.Add(menuButton);
            return new PluginRibbonMenu(menuButton);
        }

        /// <summary>
        /// Builds an editable combo box in three nested levels: the RibbonComboBox holds one
        /// RibbonGallery, which holds one RibbonGalleryCategory. The plugin command and parameter
        /// go on the gallery, not on the combo box. The category starts empty and later receives
        /// strings through AddComboboxItem on the returned wrapper. IsEditable lets the user type
        /// text that is not among the items.
        /// </summary>
        public IRibbonComboBox AddCombobox(string label, 
                                              ICommand command, 
                                              object commandParameter, 
                                              string imagePath, 
                                              RibbonIconSize size, 
                                              string toolTipTitle, 
                                              string toolTipDescription,
                                              string keyTip)
        {
            BitmapImage imageSource = null;
            if (!string.IsNullOrEmpty(imagePath))
            {
                imageSource = 
                    new BitmapImage(PluginRibbon.BuildResourceUri(imagePath));
            }

            RibbonComboBox comboBox = new RibbonComboBox
            {
                Label = label,
                LargeImageSource = (size == RibbonIconSize.Large)
                                       ? imageSource
                                       : null,
                SmallImageSource = (size == RibbonIconSize.Small)
                                       ? imageSource
                                       : null,
                ToolTipTitle = toolTipTitle,
                ToolTipDescription = toolTipDescription,
                KeyTip = keyTip,
                IsEditable = true,
                DataContext = null
            };

            RibbonGallery ribbonGallery = new RibbonGallery
            {
                Command = new PluginCommandWrapper(command),
                CommandParameter = commandParameter
            };
            // The gallery is the combo box's only direct item; the entries live one level further
            // down, in the category.
            comboBox.Items.Add(ribbonGallery);

            RibbonGalleryCategory category = new RibbonGalleryCategory();
            ribbonGallery.Items.Add(category);
            
            // This overload never calls SetComboBoxStyle, so the combo box keeps the default
            // ribbon style; only the data overload applies the plugin style.
            _toolBar.Items.Add(comboBox);

            // The wrapper keeps the gallery and the category. Its getter and setter work on the
            // gallery's SelectedItem, and its add method puts strings into the category's Items,
            // because ItemsSource is unset here.
            return new PluginRibbonComboBox(comboBox, command, commandParameter, 
                                            ribbonGallery, category);
        }

        public IRibbonComboBox AddCombobox(string label, ICommand command)
        {
            // No parameter, image, tooltip or key tip.
            return AddCombobox(label, command, null, null, RibbonIconSize.None, 
                                   null, null, null);
        }

        public IRibbonComboBox AddCombobox(string label, ICommand command, object commandParameter)
        {
            // Keeps the command parameter; still no image, tooltip or key tip.
            return AddCombobox(label, command, commandParameter, null, RibbonIconSize.None, 
                                   null, null, null);
        }

        public IRibbonComboBox AddCombobox(string label, 
                                              ICommand command, 
                                              object commandParameter, 
                                              string imagePath, 
                                              RibbonIconSize size)
        {
            // Adds an icon without a tooltip or key tip.
            return AddCombobox(label, command, commandParameter, imagePath, size,
                                   null, null, null);
        }

        public IRibbonComboBox AddCombobox(string label, 
                                              ICommand command, 
                                              object commandParameter, 
                                              string imagePath, 
                                              RibbonIconSize size, 
                                              string toolTipTitle, 
                                              string toolTipDescription)
        {
            // Sets everything except the key tip.
            return AddCombobox(label, command, commandParameter, imagePath, size, 
                                      toolTipTitle, toolTipDescription, null);
        }

        /// <summary>
        /// Takes IRibbonMenuData because it reads both Command and ControlDataCollection from it. A
        /// null dataContext throws NullReferenceException at dataContext.Command, before the combo
        /// box is added to the toolbar.
        /// </summary>
        public IRibbonComboBox AddCombobox(IRibbonMenuData dataContext)
        {
            RibbonComboBox comboBox = new RibbonComboBox
            {
                DataContext = dataContext,
                IsEditable = true
            };
            // The style reference is set while the combo box is still outside the toolbar. The key
            // is looked up again once the combo box joins the toolbar, whose merged dictionary
            // holds the style.
            PluginResources.SetComboBoxStyle(comboBox);
            
            // The gallery gets the data object's command but no CommandParameter, unlike the
            // property-based overload.
            RibbonGallery ribbonGallery = new RibbonGallery
            {
                Command = new PluginCommandWrapper(dataContext.Command)
            };
            comboBox.Items.Add(ribbonGallery);
            
            //the ribbon-approved way to have a combobox item set 
            //(instead of a snippet as usual) is to synchronize the gallery category
            //items with the menu data-contexted ControlDataCollection (and bind it also)
            RibbonGalleryCategory category = new RibbonGalleryCategory
            {
                ItemsSource = dataContext.ControlDataCollection,
                HeaderVisibility = Visibility.Collapsed
            };
            ribbonGallery.Items.Add(category);
         
            // Added last, after the gallery and category are in place, so the control enters the
            // toolbar fully built.
            _toolBar.Items.Add(comboBox);

            // The returned wrapper shares the bound category, so AddComboboxItem adds to the bound
            // list.
            return new PluginRibbonComboBox(comboBox, null, null, ribbonGallery, category);
        }

        /// <summary>
        /// Full check box overload. It has no image arguments and sets only the label, wrapped
        /// command, parameter, tooltip and key tip. DataContext is cleared locally for the same
        /// reason as on buttons.
        /// </summary>
        public CheckBox AddCheckbox(string label,
                                    ICommand command,
                                    object commandParameter,
                                    string toolTipTitle,
                                    string toolTipDescription,
                                    string keyTip)
        {
            RibbonCheckBox checkBox = new RibbonCheckBox
            {
                Label = label,
                Command = new PluginCommandWrapper(command),
                CommandParameter = commandParameter,
                ToolTipTitle = toolTipTitle,
                ToolTipDescription = toolTipDescription,
                KeyTip = keyTip,
                DataContext = null
            };
            _toolBar.Items.Add(checkBox);

            return checkBox;
        }

        public CheckBox AddCheckbox(string label, ICommand command)
        {
            // No parameter, tooltip or key tip.
            return AddCheckbox(label, command, null, null, null, null);
        }

        public CheckBox AddCheckbox(string label, ICommand command, object commandParameter)
        {
            // Keeps the command parameter; still no tooltip or key tip.
            return AddCheckbox(label, command, commandParameter, null, null, null);
        }

        public CheckBox AddCheckbox(string label,
                                    ICommand command,
                                    object commandParameter,
                                    string toolTipTitle,
                                    string toolTipDescription)
        {
            // Sets everything except the key tip.
            return AddCheckbox(label, command, commandParameter, toolTipTitle, 
                                                            toolTipDescription, null);
        }

        public CheckBox AddCheckbox(IRibbonControlData dataContext)
        {
            // Data overload: only DataContext is assigned, and dataContext is not dereferenced, so
            // null is accepted.
            RibbonCheckBox checkBox = new RibbonCheckBox {DataContext = dataContext};
            _toolBar.Items.Add(checkBox);
            
            // Returned as the live RibbonCheckBox, which derives from CheckBox.
            return checkBox;
        }

        /// <summary>
        /// Full toggle button overload. Its image, command and DataContext handling match
        /// AddButton: Large or Small picks the single image slot, None leaves both empty, and
        /// DataContext is cleared locally.
        /// </summary>
        public ToggleButton AddToggleButton(string label,
                                            ICommand command,
                                            object commandParameter,
                                            string imagePath,
                                            RibbonIconSize size,
                                            string toolTipTitle,
                                            string toolTipDescription,
                                            string keyTip)
        {
            BitmapImage imageSource = null;
            if (!string.IsNullOrEmpty(imagePath))
            {
                imageSource = 
                    new BitmapImage(PluginRibbon.BuildResourceUri(imagePath));
            }

            RibbonToggleButton toggleButton = new RibbonToggleButton
            {
                Label = label,
                Command = new PluginCommandWrapper(command),
                CommandParameter = commandParameter,
                LargeImageSource = (size == RibbonIconSize.Large)
                                       ? imageSource
                                       : null,
                SmallImageSource = (size == RibbonIconSize.Small)
                                       ? imageSource
                                       : null,
                ToolTipTitle = toolTipTitle,
                ToolTipDescription = toolTipDescription,
                KeyTip = keyTip,
                DataContext = null
            };
            _toolBar.Items.Add(toggleButton);

            // Returned as the live RibbonToggleButton, which derives from ToggleButton.
            return toggleButton;
        }

        public ToggleButton AddToggleButton(string label, ICommand command)
        {
            // No parameter, image, tooltip or key tip.
            return AddToggleButton(label, command, null, null, RibbonIconSize.None, 
                                               null, null, null);
        }

        public ToggleButton AddToggleButton(string label, ICommand command, object commandParameter)
        {
            // Keeps the command parameter; still no image, tooltip or key tip.
            return AddToggleButton(label, command, commandParameter, null, 
                                                RibbonIconSize.None, null, null, null);
        }

        public ToggleButton AddToggleButton(string label, 
                                            ICommand command, 
                                            object commandParameter, 
                                            string imagePath, 
                                            RibbonIconSize size)
        {
            // Adds an icon without a tooltip or key tip.
            return AddToggleButton(label, command, commandParameter, imagePath, size, 
                                            null, null, null);
        }

        public ToggleButton AddToggleButton(string label, 
                                            ICommand command, 
                                            object commandParameter, 
                                            string imagePath, 
                                            RibbonIconSize size, 
                                            string toolTipTitle, 
                                            string toolTipDescription)
        {
            // Sets everything except the key tip.
            return AddToggleButton(label, command, commandParameter, imagePath, size, 
                                   toolTipTitle, toolTipDescription, null);
        }

        public ToggleButton AddToggleButton(IRibbonControlData dataContext)
        {
            // Data overload: only DataContext is assigned; a null dataContext is accepted.
            RibbonToggleButton toggleButton = new RibbonToggleButton {DataContext = dataContext};
            _toolBar.Items.Add(toggleButton);

            return toggleButton;
        }

        public void AddSeparator()
        {
            // Adds a plain WPF Separator, not the RibbonSeparator used by PluginToolStripMenuItem.
            _toolBar.Items.Add(new Separator());
        }

        #endregion
        #region Private Members

        /// <summary>
        /// Target of every Add call; set once in the constructor.
        /// </summary>
        private CustomToolBar _toolBar;

        #endregion
    }
}
