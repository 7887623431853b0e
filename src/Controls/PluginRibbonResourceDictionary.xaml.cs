using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;

namespace TELTATRO.PluginEngineKit
{
    public partial class PluginRibbonResourceDictionary: ResourceDictionary
    {

    }
}
