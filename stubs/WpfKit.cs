// Stand-in for the host application's WPF kit (TELTATRO.WpfKit, TELTATRO.WpfKit.Extensions,
// TELTATRO.XmlTextWpfKit): the pane dock and its containers, and the WPF ribbon, tool strip and
// toolbars, which compile here but are never reached on a Mono path.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TELTATRO.AppKit;

namespace TELTATRO.WpfKit
{
    public enum PaneStyle { Docked, Floater }

    public enum PaneState { Pinned, Unpinned }

    public interface IPaneDock
    {
        Pane FindPane(string name);
        Pane InstallPane(Pane pane);
        Dictionary<string, string> RestoreTitleMap { get; }
    }

    /// <summary>The panes of the root editor, those restored from the layout among them.</summary>
    public class PaneDock : IPaneDock
    {
        public List<Pane> Panes { get; } = new List<Pane>();
        public Dictionary<string, string> RestoreTitleMap { get; } = new Dictionary<string, string>();

        public Pane FindPane(string name)
        {
            return Panes.FirstOrDefault(p => p.Name == name);
        }

        public Pane InstallPane(Pane pane)
        {
            pane.PaneDock = this;
            pane.PaneContainer = new PaneContainer { SelectedPane = pane };
            Panes.Add(pane);
            return pane;
        }
    }

    public class PaneContainer
    {
        public Pane SelectedPane { get; set; }
        public string Title { get; private set; }

        public void UpdatePaneTitle(Pane pane)
        {
            if (pane == SelectedPane)
                Title = pane.Title;
        }

        public void DisposeOfHost()
        {
            SelectedPane = null;
        }
    }

    public class PaneContainerEventArgs : EventArgs
    {
        public PaneContainerEventArgs(PaneContainer container)
        {
            PaneContainer = container;
        }

        public PaneContainer PaneContainer { get; private set; }
    }
}

namespace TELTATRO.WpfKit.Extensions
{
    public static class FrameworkElementExtensions
    {
        public static void SetDataContext(this FrameworkElement element, object dataContext)
        {
            element.DataContext = dataContext;
        }
    }
}

namespace TELTATRO.XmlTextWpfKit
{
    public class CustomToolBar : ToolBar
    {
        public CustomToolBar(string name)
        {
            Header = name;
        }
    }

    /// <summary>Opens or closes the plugin toolbar of that name from the view menu.</summary>
    public class ViewOpenPluginToolBarCommand : Command
    {
        public ViewOpenPluginToolBarCommand(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public static class MdiViewModel
    {
        public static readonly List<Command> ToolBars = new List<Command>();
    }
}

namespace TELTATRO.AppKit
{
    static class WpfHostParts
    {
        public static object CreateRibbon()
        {
            return new System.Windows.Controls.Ribbon.Ribbon();
        }

        /// <summary>A tool strip whose name scope holds the StackPanel "MainPanel", whose first child
        /// holds the Menu "MainMenu".</summary>
        public static object CreateToolStrip()
        {
            var menuHost = new UserControl();
            var menu = new Menu();
            menuHost.Content = menu;
            NameScope.SetNameScope(menuHost, new NameScope());
            menuHost.RegisterName("MainMenu", menu);

            var toolStrip = new UserControl();
            var panel = new StackPanel();
            panel.Children.Add(menuHost);
            toolStrip.Content = panel;
            NameScope.SetNameScope(toolStrip, new NameScope());
            toolStrip.RegisterName("MainPanel", panel);
            return toolStrip;
        }
    }
}
