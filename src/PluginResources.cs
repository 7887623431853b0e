/*
 * Supplies one plugin ribbon resource dictionary, created on first access and shared by every
 * caller after that, and applies that dictionary's combo box style by key.
 */
using System;
using System.Windows;

using System.Windows.Controls.Ribbon;

namespace TELTATRO.PluginEngineKit
{
    public class PluginResources
    {
        #region Public

        public static ResourceDictionary PluginRibbonResourceDictionary
        {
            get
            {
                // Created on first read: setting Source loads the XAML from the PluginEngineKit
                // assembly. Later reads return this same instance, not a copy.
                if (_resourceDictionary == null)
                {
                    _resourceDictionary = new ResourceDictionary();
                    _resourceDictionary.Source = new Uri(
                        @"TELTATRO.PluginEngineKit;component/Controls/PluginRibbonResourceDictionary.xaml",
                        UriKind.Relative);
                }
                return _resourceDictionary;
            }
        }

        public static void SetComboBoxStyle(RibbonComboBox comboBox)
        {
            // A resource reference is looked up by key through the element's resource chain, so it
            // resolves once the combo box sits under a container that merged the dictionary.
            comboBox.SetResourceReference(
                FrameworkElement.StyleProperty,
                "PluginControlDataRibbonComboBoxStyle");
        }

        #endregion Public
        #region Private

        private static ResourceDictionary _resourceDictionary;

        #endregion Private
    }
}
