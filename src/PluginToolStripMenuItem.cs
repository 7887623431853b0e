/*
 * Lets plugins build nested ribbon menus under a RibbonMenuItem. Each AddMenuItem creates a child
 * RibbonMenuItem, appends it to this item's Items and returns a new wrapper around the child, so
 * calls on that result build a submenu. Every wrapper, child wrappers included, merges the shared
 * plugin resource dictionary into its own item's resources.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls.Ribbon;
using TELTATRO.PluginAPIKit;

namespace TELTATRO.PluginEngineKit
{
    public class PluginToolStripMenuItem : IToolStripMenuItem
    {
        #region Public methods

        public PluginToolStripMenuItem(RibbonMenuItem mainMenuItem)
        {
            _mainMenu = mainMenuItem;
            _mainMenu.Resources.MergedDictionaries.Add(
                PluginResources.PluginRibbonResourceDictionary);
        }

        /// <summary>
        /// Full overload that the shorter ones delegate to. Unlike toolbar controls, a menu item
        /// has a single ImageSource slot, so there is no size choice. A null or empty imagePath
        /// leaves it null. The command is wrapped in PluginCommandWrapper, as on toolbar controls.
        /// </summary>
        public IToolStripMenuItem AddMenuItem(string header,
                                              ICommand command,
                                              object commandParameter,
                                              string imagePath,
                                              string toolTipTitle,
                                              string toolTipDescription,
                                              string keyTip)
        {
            BitmapImage imageSource = null;
            if (!String.IsNullOrEmpty(imagePath))
            {
                imageSource =
                    new BitmapImage(PluginRibbon.BuildResourceUri(imagePath));
            }
            
            RibbonMenuItem item = new RibbonMenuItem()
            {
                Header = header,
                Command = new PluginCommandWrapper(command),
                CommandParameter = commandParameter,
                ImageSource = imageSource,
                ToolTipTitle = toolTipTitle,
                ToolTipDescription = toolTipDescription,
                KeyTip = keyTip
            };

            _mainMenu.Items.Add(item);
            return new PluginToolStripMenuItem(item);
        }

        public IToolStripMenuItem AddMenuItem(string header, ICommand command)
        {
            // No parameter, image, tooltip or key tip.
            return AddMenuItem(header, command, null, null, null, null, null);
        }

        public IToolStripMenuItem AddMenuItem(string header, ICommand command, object commandParameter)
        {
            // Keeps the command parameter; still no image, tooltip or key tip.
            return AddMenuItem(header, command, commandParameter, null, null, null, null);
        }

        public IToolStripMenuItem AddMenuItem(string header, 
                                              ICommand command, 
                                              object commandParameter, 
                                              string imagePath)
        {
            // Adds an image without a tooltip or key tip.
            return AddMenuItem(header, command, commandParameter, imagePath, null, null, null);
        }

        public IToolStripMenuItem AddMenuItem(string header,
                                              ICommand command,
                                              object commandParameter,
                                              string imagePath,
                                              string toolTipTitle,
                                              string toolTipDescription)
        {
            // Sets everything except the key tip.
            return AddMenuItem(header, command, commandParameter, 
                               imagePath, toolTipTitle, toolTipDescription, null);
        }

        /// <summary>
        /// The child's ItemsSource is bound to dataContext.ControlDataCollection. Calling
        /// AddMenuItem or AddSeparator on the returned wrapper therefore adds to Items while
        /// ItemsSource is in use, which WPF rejects with InvalidOperationException. A null
        /// dataContext throws NullReferenceException when ControlDataCollection is read.
        /// </summary>
        public IToolStripMenuItem AddMenuItem(IRibbonMenuData dataContext)
        {
            RibbonMenuItem item = new RibbonMenuItem()
            {
                DataContext = dataContext,
                ItemsSource = dataContext.ControlDataCollection
            };
       
            _mainMenu.Items.Add(item);
            return new PluginToolStripMenuItem(item);
        }

        public void AddSeparator()
        {
            // Uses RibbonSeparator, where the toolbar uses a plain Separator.
            _mainMenu.Items.Add(new RibbonSeparator());
        }

        #endregion
        #region Private members

        /// <summary>
        /// The menu item that AddMenuItem and AddSeparator fill; set once in the constructor.
        /// </summary>
        private RibbonMenuItem _mainMenu;

        #endregion
    }
}
