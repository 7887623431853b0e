using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Input;

namespace TELTATRO.PluginEngineKit
{
    /// <summary>
    /// Wraps a command bound from a plugin's control data in PluginCommandWrapper, as the controls
    /// built in code wrap theirs.
    /// </summary>
    public class PluginCommandConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ICommand command = value as ICommand;
            return command == null ? null : new PluginCommandWrapper(command);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
