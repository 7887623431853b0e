// Stand-in for the host application's plugin API (TELTATRO.PluginAPIKit): the interfaces that the
// engine implements and that plugins call, as the engine's classes use them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using ICommand = System.Windows.Input.ICommand;
using System.Xml;
using System.Xml.Schema;
using TELTATRO.LicensingKit;
using TELTATRO.AppKit;
using TELTATRO.PluginLicenseKit;

namespace TELTATRO.PluginAPIKit
{
    public interface IPlugin
    {
        void Initialize(IHost host);
        string GetName();
        string GetDescription();
        string GetVersion();
        bool IsActivated { get; }
        void Execute();
        void Stop();
    }

    public interface IHost : IPluginLicenseHost, IPluginLicenseContext, IDisposable
    {
        INavContext GetNavContext();
        IEditorContext GetEditorContext();
        ICompilerContext GetCompilerContext();
        string GetName();
        string GetCompany();
    }

    public interface ICompilerContext
    {
        event EventHandler CompileStart;
        event EventHandler CompileComplete;
    }

    public enum EditorView { CurrentView, Design = CurrentView, CodeEditorView }

    public interface IEditorContext : IDisposable
    {
        event EventHandler DocumentSwitched;
        IDocument GetActiveDocument();
        IEnumerable<IDocument> GetDocuments();
        XmlSchema GetTorbeTraSchema();
        IDocument OpenDocument(string filePath);
        IDocument OpenDocument(string filePath, EditorView view);
    }

    public interface IDocument
    {
        event EventHandler ContentChanged;
        event FormClosingEventHandler Closing;
        event FormClosedEventHandler Closed;
        event EventHandler Saved;
        event FileSystemEventHandler SavedAs;
        event CancelEventHandler Saving;
        event FileSystemEventHandler SavingAs;
        event EventHandler MouseHover;
        event KeyEventHandler KeyDown;
        event KeyEventHandler KeyUp;
        event PreviewKeyDownEventHandler PreviewKeyDown;
        event MouseEventHandler MouseClick;
        event MouseEventHandler MouseDoubleClick;
        event MouseEventHandler MouseMove;
        event EventHandler Printing;
        event EventHandler EnableLocksChanged;
        event EventHandler ShowLocksChanged;
        event EventHandler ShowChangesChanged;
        event EventHandler CheckingIn;
        event EventHandler CurrentEditorViewChanged;
        ISelection Selection { get; }
        bool EnableLocks { get; set; }
        bool ShowLocks { get; set; }
        bool ShowChanges { get; set; }
        EditorView CurrentEditorView { get; }
        string GetSourceUrl();
        XmlDocument GetXmlDocument();
        string GetDocumentXml();
        string GetDocumentText();
        void InsertDocumentNode(XmlNode parentNode, XmlNode newNode, int pos, bool trackChange);
        void ReplaceDocumentNode(XmlNode targetNode, XmlNode newNode, bool trackChange);
        void RemoveDocumentNode(XmlNode targetNode, bool trackChange);
        void Select(string searchString);
        void Select(XmlNode searchNode);
        int GetCursorPosition();
        void SetCursorPosition(int position);
        bool ApplyStylesheet(string url);
        bool RemoveStylesheet(string url);
        void UpdateView();
        List<ToolStripItem> GetUserPendingContextMenuItems();
        string LookupVariableValue(string set, string name);
        bool Save();
        void Close();
        void StartOperation(string name = null);
        void EndOperation();
    }

    public interface ISelection
    {
        bool TrackChange { get; set; }
        bool IsUnderlined { get; }
        bool IsItalic { get; }
        bool IsBold { get; }
        bool FormatStyle(string styleClass);
        bool RemoveFormatStyle(string styleClass);
        string GetStyle();
        bool ChangeFontFamily(string font);
        string GetFontFamily();
        bool ChangeFontSize(float size);
        float GetFontSize();
        bool Bold();
        bool Italicize();
        bool Underline();
        bool ChangeForeColor(Color color);
        Color GetForeColor();
        bool ChangeBackColor(Color color);
        Color GetBackColor();
        string GetText();
        IList<XmlNode> GetXmlNodeList();
        bool ReplaceText(string value);
        void SetSelectionLength(int targetLen);
    }

    public interface INavContext : IDisposable
    {
        IRibbon GetRibbon();
        IToolStripMenuItem CreateToolStripMenu(string name);
        IToolStripMenuItem CreateToolStripMenu(string name, string keyTip);
        ICustomToolBar CreateCustomToolBar(string name);
        IPluginPane RegisterDockablePane(string name, string title, Control content);
        Form GetParentForm();
    }

    public enum RibbonIconSize { None, Large, Small }

    /// <summary>What the plugin styles bind on a data-bound control.</summary>
    public interface IRibbonControlData
    {
        string Label { get; }
        ICommand Command { get; }
        object CommandParameter { get; }
        Uri LargeImage { get; }
        Uri SmallImage { get; }
        string ToolTipTitle { get; }
        string ToolTipDescription { get; }
        string KeyTip { get; }
        bool IsChecked { get; set; }
    }

    public interface IRibbonMenuData : IRibbonControlData
    {
        IEnumerable ControlDataCollection { get; }
    }

    public interface IRibbon
    {
        bool IsCollapsed { get; }
        IRibbonTab AddNewRibbonTab(string header, string keyTip);
        IRibbonTab AddNewRibbonTab(string header);
    }

    public interface IRibbonTab : IDisposable
    {
        IRibbonGroup AddNewRibbonGroup(string header);
    }

    public interface IRibbonMenu
    {
        void AddMenuItem(string label, ICommand command, object commandParameter, string imagePath);
        void AddSeparator();
        void Clear();
    }

    public interface IRibbonComboBox
    {
        void AddComboboxItem(string content);
        void SetComboboxValue(string content);
        string GetComboboxValue();
    }

    public interface IToolStripMenuItem
    {
        IToolStripMenuItem AddMenuItem(string header, ICommand command, object commandParameter, string imagePath, string toolTipTitle, string toolTipDescription, string keyTip);
        IToolStripMenuItem AddMenuItem(string header, ICommand command);
        IToolStripMenuItem AddMenuItem(string header, ICommand command, object commandParameter);
        IToolStripMenuItem AddMenuItem(string header, ICommand command, object commandParameter, string imagePath);
        IToolStripMenuItem AddMenuItem(string header, ICommand command, object commandParameter, string imagePath, string toolTipTitle, string toolTipDescription);
        IToolStripMenuItem AddMenuItem(IRibbonMenuData dataContext);
        void AddSeparator();
    }

    public interface IRibbonGroup
    {
        System.Windows.Controls.Button AddRibbonButton(string label, ICommand command, object commandParameter, string imagePath, RibbonIconSize size, string toolTipTitle, string toolTipDescription, string keyTip);
        System.Windows.Controls.Button AddRibbonButton(string label, ICommand command);
        System.Windows.Controls.Button AddRibbonButton(string label, ICommand command, object commandParameter);
        System.Windows.Controls.Button AddRibbonButton(string label, ICommand command, object commandParameter, string imagePath, RibbonIconSize size);
        System.Windows.Controls.Button AddRibbonButton(string label, ICommand command, object commandParameter, string imagePath, RibbonIconSize size, string toolTipTitle, string toolTipDescription);
        System.Windows.Controls.Button AddRibbonButton(IRibbonControlData dataContext);
        IRibbonMenu AddRibbonMenuButton(string label, string imagePath, RibbonIconSize size, string toolTipTitle, string toolTipDescription, string keyTip);
        IRibbonMenu AddRibbonMenuButton(string label);
        IRibbonMenu AddRibbonMenuButton(string label, string imagePath, RibbonIconSize size);
        IRibbonMenu AddRibbonMenuButton(string label, string imagePath, RibbonIconSize size, string toolTipTitle, string toolTipDescription);
        IRibbonMenu AddRibbonMenuButton(IRibbonMenuData dataContext);
        IRibbonMenu AddRibbonSplitMenuButton(string label, ICommand command, object commandParameter, string imagePath, RibbonIconSize size, string toolTipTitle, string toolTipDescription, string keyTip);
        IRibbonMenu AddRibbonSplitMenuButton(string label, ICommand command);
        IRibbonMenu AddRibbonSplitMenuButton(string label, ICommand command, object commandParameter);
        IRibbonMenu AddRibbonSplitMenuButton(string label, ICommand command, object commandParameter, string imagePath, RibbonIconSize size);
        IRibbonMenu AddRibbonSplitMenuButton(string label, ICommand command, object commandParameter, string imagePath, RibbonIconSize size, string toolTipTitle, string toolTipDescription);
        IRibbonMenu AddRibbonSplitMenuButton(IRibbonMenuData dataContext);
        IRibbonComboBox AddRibbonCombobox(string label, ICommand command, object commandParameter, string imagePath, RibbonIconSize size, string toolTipTitle, string toolTipDescription, string keyTip);
        IRibbonComboBox AddRibbonCombobox(string label, ICommand command);
        IRibbonComboBox AddRibbonCombobox(string label, ICommand command, object commandParameter);
        IRibbonComboBox AddRibbonCombobox(string label, ICommand command, object commandParameter, string imagePath, RibbonIconSize size);
        IRibbonComboBox AddRibbonCombobox(string label, ICommand command, object commandParameter, string imagePath, RibbonIconSize size, string toolTipTitle, string toolTipDescription);
        IRibbonComboBox AddRibbonCombobox(IRibbonMenuData dataContext);
        System.Windows.Controls.CheckBox AddRibbonCheckbox(string label, ICommand command, object commandParameter, string toolTipTitle, string toolTipDescription, string keyTip);
        System.Windows.Controls.CheckBox AddRibbonCheckbox(string label, ICommand command);
        System.Windows.Controls.CheckBox AddRibbonCheckbox(string label, ICommand command, object commandParameter);
        System.Windows.Controls.CheckBox AddRibbonCheckbox(string label, ICommand command, object commandParameter, string toolTipTitle, string toolTipDescription);
        System.Windows.Controls.CheckBox AddRibbonCheckbox(IRibbonControlData dataContext);
        ToggleButton AddRibbonToggleButton(string label, ICommand command, object commandParameter, string imagePath, RibbonIconSize size, string toolTipTitle, string toolTipDescription, string keyTip);
        ToggleButton AddRibbonToggleButton(string label, ICommand command);
        ToggleButton AddRibbonToggleButton(string label, ICommand command, object commandParameter);
        ToggleButton AddRibbonToggleButton(string label, ICommand command, object commandParameter, string imagePath, RibbonIconSize size);
        ToggleButton AddRibbonToggleButton(string label, ICommand command, object commandParameter, string imagePath, RibbonIconSize size, string toolTipTitle, string toolTipDescription);
        ToggleButton AddRibbonToggleButton(IRibbonControlData dataContext);
    }

    public interface ICustomToolBar
    {
        System.Windows.Controls.Button AddButton(string label, ICommand command, object commandParameter, string imagePath, RibbonIconSize size, string toolTipTitle, string toolTipDescription, string keyTip);
        System.Windows.Controls.Button AddButton(string label, ICommand command);
        System.Windows.Controls.Button AddButton(string label, ICommand command, object commandParameter);
        System.Windows.Controls.Button AddButton(string label, ICommand command, object commandParameter, string imagePath, RibbonIconSize size);
        System.Windows.Controls.Button AddButton(string label, ICommand command, object commandParameter, string imagePath, RibbonIconSize size, string toolTipTitle, string toolTipDescription);
        System.Windows.Controls.Button AddButton(IRibbonControlData dataContext);
        IRibbonMenu AddMenuButton(string label, string imagePath, RibbonIconSize size, string toolTipTitle, string toolTipDescription, string keyTip);
        IRibbonMenu AddMenuButton(string label);
        IRibbonMenu AddMenuButton(string label, string imagePath, RibbonIconSize size);
        IRibbonMenu AddMenuButton(string label, string imagePath, RibbonIconSize size, string toolTipTitle, string toolTipDescription);
        IRibbonMenu AddMenuButton(IRibbonMenuData dataContext);
        IRibbonMenu AddSplitMenuButton(string label, ICommand command, object commandParameter, string imagePath, RibbonIconSize size, string toolTipTitle, string toolTipDescription, string keyTip);
        IRibbonMenu AddSplitMenuButton(string label, ICommand command);
        IRibbonMenu AddSplitMenuButton(string label, ICommand command, object commandParameter);
        IRibbonMenu AddSplitMenuButton(string label, ICommand command, object commandParameter, string imagePath, RibbonIconSize size);
        IRibbonMenu AddSplitMenuButton(string label, ICommand command, object commandParameter, string imagePath, RibbonIconSize size, string toolTipTitle, string toolTipDescription);
        IRibbonMenu AddSplitMenuButton(IRibbonMenuData dataContext);
        IRibbonComboBox AddCombobox(string label, ICommand command, object commandParameter, string imagePath, RibbonIconSize size, string toolTipTitle, string toolTipDescription, string keyTip);
        IRibbonComboBox AddCombobox(string label, ICommand command);
        IRibbonComboBox AddCombobox(string label, ICommand command, object commandParameter);
        IRibbonComboBox AddCombobox(string label, ICommand command, object commandParameter, string imagePath, RibbonIconSize size);
        IRibbonComboBox AddCombobox(string label, ICommand command, object commandParameter, string imagePath, RibbonIconSize size, string toolTipTitle, string toolTipDescription);
        IRibbonComboBox AddCombobox(IRibbonMenuData dataContext);
        System.Windows.Controls.CheckBox AddCheckbox(string label, ICommand command, object commandParameter, string toolTipTitle, string toolTipDescription, string keyTip);
        System.Windows.Controls.CheckBox AddCheckbox(string label, ICommand command);
        System.Windows.Controls.CheckBox AddCheckbox(string label, ICommand command, object commandParameter);
        System.Windows.Controls.CheckBox AddCheckbox(string label, ICommand command, object commandParameter, string toolTipTitle, string toolTipDescription);
        System.Windows.Controls.CheckBox AddCheckbox(IRibbonControlData dataContext);
        ToggleButton AddToggleButton(string label, ICommand command, object commandParameter, string imagePath, RibbonIconSize size, string toolTipTitle, string toolTipDescription, string keyTip);
        ToggleButton AddToggleButton(string label, ICommand command);
        ToggleButton AddToggleButton(string label, ICommand command, object commandParameter);
        ToggleButton AddToggleButton(string label, ICommand command, object commandParameter, string imagePath, RibbonIconSize size);
        ToggleButton AddToggleButton(string label, ICommand command, object commandParameter, string imagePath, RibbonIconSize size, string toolTipTitle, string toolTipDescription);
        ToggleButton AddToggleButton(IRibbonControlData dataContext);
        void AddSeparator();
    }
}

namespace TELTATRO.AppKit
{
    /// <summary>A plugin's dockable pane. The engine's PluginPane names it from the host's kit.</summary>
    public interface IPluginPane
    {
        bool IsVisible { get; }
        void Show();
        void Hide();
        void Unregister();
    }
}
