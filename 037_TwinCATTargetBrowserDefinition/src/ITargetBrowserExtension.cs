using System;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Xml;

namespace TwinCAT.TargetBrowser.Definition
{
    /// <summary>
    /// A data source of the target browser, loaded by MEF under this interface's full name as
    /// contract: it shows its own tabs and provides the symbols (and records) through its model.
    /// </summary>
    public interface ITargetBrowserExtension
    {
        string Name { get; }

        ITargetBrowserExtensionModel Model { get; }

        /// <summary>
        /// The tabs the extension shows in the browser.
        /// </summary>
        ReadOnlyCollection<ExtensionTabControl> TabControls { get; }

        event EventHandler<MessageEventArgs> MessageCallback;

        /// <summary>
        /// Called once after loading with the browser's arguments (colours, extension selector, ...).
        /// </summary>
        void Init(params object[] args);

        /// <summary>
        /// Writes the extension's own elements of a symbol into the export description.
        /// </summary>
        void AddSymbolProperties(XmlWriter writer, ISymbol symbol);

        /// <summary>
        /// Called when the browser closes.
        /// </summary>
        void OnCloseControl();
    }

    /// <summary>
    /// An extension whose symbols have more columns than the symbol list's own.
    /// </summary>
    public interface ITargetBrowserExtensionColumns : ITargetBrowserExtension
    {
        ReadOnlyCollection<GridViewColumn> AdditionalColumns { get; }
    }

    /// <summary>
    /// ext.AdditionalColumns: the columns of an ITargetBrowserExtensionColumns, none for other
    /// extensions. The WPF column type stays out of ITargetBrowserExtension itself, so an
    /// extension and the code that exports its symbols load where WPF is not installed.
    /// </summary>
    public static class TargetBrowserExtensionColumns
    {
        extension(ITargetBrowserExtension ext)
        {
            public ReadOnlyCollection<GridViewColumn> AdditionalColumns
            {
                get { return (ext as ITargetBrowserExtensionColumns)?.AdditionalColumns ?? new ReadOnlyCollection<GridViewColumn>(new GridViewColumn[0]); }
            }
        }
    }

    /// <summary>
    /// An extension that can show a Visual Studio context menu.
    /// </summary>
    public interface ITargetBrowserExtensionVs : ITargetBrowserExtension
    {
        bool IsVsContext { get; set; }

        event EventHandler<ExtensionVsMenuEventArgs> ShowVsMenu;
    }

    /// <summary>
    /// Raised by an extension to ask the host for its Visual Studio context menu.
    /// </summary>
    public class ExtensionVsMenuEventArgs : EventArgs
    {
    }

    /// <summary>
    /// A tab of an extension: its settings and its content.
    /// </summary>
    public class ExtensionTabControl
    {
        public ExtensionTabControl(ExtensionTabSettings settings, UserControl control)
        {
            this.Settings = settings;
            this.Control = control;
        }

        public ExtensionTabSettings Settings { get; private set; }

        public UserControl Control { get; private set; }
    }

    /// <summary>
    /// Name, order (lower priority first) and enabled state of an extension tab.
    /// </summary>
    public class ExtensionTabSettings
    {
        public ExtensionTabSettings(string tabName, int sortPriority, bool enabled)
        {
            this.TabName = tabName;
            this.SortPriority = sortPriority;
            this.Enabled = enabled;
        }

        public string TabName { get; private set; }

        public int SortPriority { get; private set; }

        public bool Enabled { get; private set; }
    }
}
