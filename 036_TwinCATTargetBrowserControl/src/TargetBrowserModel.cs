/*
 * Discovers target browser extensions with MEF, initializes them, and turns their enabled tab
 * controls into styled TabItems. The constructor fills the static extension folder path, and Init
 * reads that path. Init builds a catalog from that directory, composes it into _extensions, and
 * then calls InitExtensions. InitExtensions resolves each lazy extension into _loadedExtensions,
 * calls its Init, and filters its tabs by the selector argument and each tab's Enabled flag. The
 * tabs are sorted by priority and then name, and each becomes a TabItem in _tabs. Errors from
 * every stage are reported through MessageCallback by ErrorHandler instead of being thrown.
 * Extension messages are forwarded with the extension name appended.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows.Controls;

using System.IO;
using System.Linq;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition;
using TwinCAT.TargetBrowser.Definition;
using System.Windows;
using System.Windows.Media;

using System.ComponentModel.Composition.Primitives;
using TwinCAT.TargetBrowser.Utilities;

namespace TwinCAT.TargetBrowser.Control
{
    /// <summary>
    /// Loads the target browser extensions and provides their tabs.
    /// </summary>
    internal class TargetBrowserModel : ModelBase
    {
        #region Members

        /// <summary>
        /// _container holds the composition that fills the [ImportMany] field _extensions in Init.
        /// </summary>
        private List<Assembly> _usedDLL = new List<Assembly>();
        private CompositionContainer _container = new CompositionContainer();

        /// <summary>
        /// Backs ExtensionTabs. It is cleared and rebuilt on each InitExtensions call.
        /// </summary>
        private ObservableCollection<TabItem> _tabs = new ObservableCollection<TabItem>();
        /// <summary>
        /// Stored and reported through SelectedExtension. No other code in this class reads it.
        /// </summary>
        private int _selectedExtension = 0;

        /// <summary>
        /// All loaded extensions
        /// </summary>
        private List<ITargetBrowserExtension> _loadedExtensions = new List<ITargetBrowserExtension>();
        /// <summary>
        /// Collection of available extensions.
        /// </summary>
        [ImportMany]
        private ObservableCollection<Lazy<ITargetBrowserExtension>> _extensions = 
            new ObservableCollection<Lazy<ITargetBrowserExtension>>();

        #endregion

        #region Constructor

        /// <summary>
        /// The args parameter is ignored here. The call is made only to fill the shared
        /// _extensionFolder cache before Init reads it.
        /// </summary>
        public TargetBrowserModel( params object[] args)
        {
            //Extension folder needed to find other extensions
            GetExtensionFolder();
        }

        #endregion

        #region Events

        /// <summary>
        /// Receives both errors raised by this model and messages forwarded from extensions. If no
        /// handler is attached, these messages are dropped.
        /// </summary>
        public event EventHandler<MessageEventArgs> MessageCallback;

        #endregion

        #region Properties

        /// <summary>
        /// Returns the loaded tab control extensions.
        /// </summary>
        public ReadOnlyCollection<ITargetBrowserExtension> Extensions
        {
            // Returns a read-only wrapper over _loadedExtensions, which is never null. Later
            // changes to the list show through the wrapper.
            get { return this._loadedExtensions.AsReadOnly(); }
        }

        public ReadOnlyCollection<TabItem> ExtensionTabs
        {
            // Creates a new read-only view over _tabs on each access. The view reflects later
            // rebuilds of _tabs.
            get { return new ReadOnlyCollection<TabItem>(this._tabs); }
        }

        /// <summary>
        /// Sets event function for Extension message
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Extension_MessageCallback(object sender, MessageEventArgs e)
        {
            // The suffix stays empty when the sender is not an ITargetBrowserExtension. In that
            // case the text is passed on unchanged.
            string extensionName = "";
            ITargetBrowserExtension extension = sender as ITargetBrowserExtension;
            if (extension != null)
                extensionName = " [" + extension.Name + "]";

            // Type and Timestamp are kept and the original sender is passed on. For example, text
            // "Connected" from an extension named "Route" is forwarded as "Connected [Route]".
            if (MessageCallback != null)
                MessageCallback( sender, new MessageEventArgs( 
                    new Message( e.Message.Type, 
                                e.Message.Text + extensionName, 
                                e.Message.Timestamp)));
        }

        /// <summary>
        /// Define the selected extension (tabitem)
        /// </summary>
        public int SelectedExtension
        {
            get { return this._selectedExtension; }

            set
            {
                // PropertyChanged is raised only on an actual change, so assigning the current
                // value is silent.
                if (this._selectedExtension != value)
                {
                    this._selectedExtension = value;
                    RaisePropertyChanged( "SelectedExtension");
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Comparison used by InitExtensions to order tabs. For example, priorities 1 and 2 give
        /// -1, so the priority-1 tab comes first.
        /// </summary>
        private static int TabControlPredicate(ExtensionTabControl l, ExtensionTabControl r)
        {
            if ( l.Settings.SortPriority < r.Settings.SortPriority)
            {
                return -1;
            }
            else if (l.Settings.SortPriority > r.Settings.SortPriority)
            {
                return 1;
            }
            else
            {
                // Equal priorities fall back to a culture-sensitive name comparison, so "Alpha"
                // sorts before "Beta".
                return String.Compare( l.Settings.TabName, r.Settings.TabName);
            }
        }

        /// <summary>
        /// Gets the location of the extensions
        /// </summary>
        /// <returns></returns>
        static string _extensionFolder = null;
        /// <summary>
        /// The folder is computed once and cached in a static field shared by all instances. It is
        /// recomputed only while the cached value is null or empty.
        /// </summary>
        internal static string GetExtensionFolder()
        {
            if (string.IsNullOrEmpty(_extensionFolder))
            {
                // The relative path is appended directly to the TWINCAT3DIR value. If the variable
                // is unset, C# concatenation treats null as empty, leaving only the relative part.
                _extensionFolder = Environment.GetEnvironmentVariable("TWINCAT3DIR") + @"..\Functions\Target-Browser\Extensions\" ;
            }
            return _extensionFolder;
        }

        /// <summary>
        /// Loads the extensions into the _extension collection
        /// </summary>
        public void Init(params object[] args)
        {
            try
            {

                // If the extension folder does not exist, the catalog stays empty and no extension
                // parts are added to the batch.
                var catalog = new AggregateCatalog();

                // Find all Extensions which are installed via the MEF architecture.
                if (Directory.Exists(_extensionFolder) == true)
                {
                    // The DirectoryCatalog scans the assemblies in the folder for MEF parts.
                    catalog.Catalogs.Add(new DirectoryCatalog(_extensionFolder));
                }

                // Get all ITargetBrowserExtensions and their dependent ones from the catalog and put them into a batch
                var batch = new CompositionBatch();
                // Adds this model as a part so that composing the batch satisfies its [ImportMany]
                // field _extensions.
                AttributedModelServices.AddPart(batch, this);

                // Each part is handled in its own try block. One broken assembly or part is
                // reported and skipped without stopping the others.
                foreach (var cp in catalog)
                {
                    try
                    {
                        ComposablePart subcp = cp.CreatePart();
                        if (subcp.ExportDefinitions != null)
                        {
                            foreach (ExportDefinition subdef in subcp.ExportDefinitions)
                            {
                                // Only parts that export the ITargetBrowserExtension contract,
                                // matched by its full name, are added to the batch.
                                if (subdef.ContractName == "TwinCAT.TargetBrowser.Definition.ITargetBrowserExtension")
                                {
                                    var obj = subcp.GetExportedValue(subdef);
                                    batch.AddPart(subcp);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The cause travels as the inner exception, so ErrorHandler also sends its
                        // message as a trace line.
                        ErrorHandler(new Exception("Loading extension failed.", ex), Message.MessageType.Error);
                    }
                }

                // Compose fills _extensions from the parts collected in the batch. InitExtensions
                // then turns those lazy imports into instances.
                _container.Compose(batch);
                InitExtensions(args);
            }
            catch (Exception ex)
            {
                // Covers failures outside the per-part loop, such as catalog creation or
                // composition. In that case InitExtensions is not reached.
                ErrorHandler(new Exception("Unable load extensions.", ex), Message.MessageType.Error);
            }
        }

        /// <summary>
        /// Loads the extensions into the _extension collection AND initializes them with the args parameter
        /// </summary>
        /// <param name="args">List of TargetBrowserNodes, which should should be added.</param>
        public void InitExtensions(params object[] args)
        {
            try
            {
                // Default colors and selector are used when args contains no such object.
                TargetBrowserColors colorValue = new TargetBrowserColors( );
                TargetBrowserExtensionSelector selection = new TargetBrowserExtensionSelector();

                // We need the color object for the beautifyTab introduced with inc 34.
                if (args != null)
                {
                    // If args holds several colors or selector objects, the last one of each type
                    // wins. The whole args array is still passed to every extension's Init.
                    foreach (var arg in args)
                    {
                        if (arg is TargetBrowserColors)
                            colorValue = arg as TargetBrowserColors;
                        if (arg is TargetBrowserExtensionSelector)
                            selection = arg as TargetBrowserExtensionSelector;
                    }
                }

                // Clear the currently loaded extension objects. (Situation: call from load() and EA_selectionisolating )                             
                _loadedExtensions.Clear();

                //First, order extensions
                List<ExtensionTabControl> extensionTabControls = new List<ExtensionTabControl>();

                // Tabs from an earlier call are removed, so only the current selection is shown.
                _tabs.Clear();
                // Runs three stages per extension: create, Init, then collect tabs. A failure in
                // the first two stages skips the rest for that extension.
                foreach (var extension in _extensions)
                {
                    ITargetBrowserExtension extensionValue;
                     
                    try
                    {                        
                        //Load extension
                        extensionValue = extension.Value;
                        // The extension is added before its Init runs. One whose Init fails stays
                        // in _loadedExtensions, so it still gets the message handler and is closed
                        // by CloseExtensions.
                        _loadedExtensions.Add(extensionValue);
                    }
                    catch( Exception ex)
                    {
                        ErrorHandler(new Exception(
                            string.Format(
                                "Creation of an extension failed."), ex),
                                Message.MessageType.Error);
                        continue;
                    }

                    //Init extension
                    try
                    {
                        // Each extension is initialized with the same args array that this method
                        // received.
                        extensionValue.Init( args);
                    }
                    catch (Exception ex)
                    {
                        // "UNKNOWN" is used in the error text when the extension reports no name.
                        string altName = "UNKNOWN";
                        if (string.IsNullOrEmpty(extensionValue.Name) == false)
                            altName = extensionValue.Name;

                        ErrorHandler( new Exception(
                            string.Format(
                                "Initialization of extension {0} failed.",
                                altName), ex), 
                                Message.MessageType.Error);
                        continue;
                    }

                    //Copy enabled extension control items
                    try
                    {
                        // If enumerating TabControls throws partway, tabs already collected from
                        // this extension stay in the list.
                        foreach( ExtensionTabControl extensionTab in extensionValue.TabControls)
                        {
                            // A tab passes if the selector enables all extensions or lists this
                            // tab's name. The match is by tab name, not by extension name.
                            if ( selection.AllExtensionsEnabled == true ||                                
                                 selection.EnabledExtensionNames.Contains( extensionTab.Settings.TabName) == true)
                            {
                                // Even a selected tab is skipped when its own settings mark it
                                // disabled.
                                if ( extensionTab.Settings.Enabled == true)
                                {
                                    extensionTabControls.Add( extensionTab);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        string altName = "UNKNOWN";
                        if ( string.IsNullOrEmpty( extensionValue.Name) == false)
                            altName = extensionValue.Name;

                        ErrorHandler(new Exception(
                            string.Format(
                                "Initialization of tab controls for extension {0} failed.", 
                                altName), ex),
                                Message.MessageType.Error);
                    }
                }

                //Sort extensions
                extensionTabControls.Sort( TabControlPredicate);

                //Create GUI tab items
                foreach ( ExtensionTabControl tabControl in extensionTabControls)
                {
                    // Each sorted tab control becomes a TabItem whose header is the tab name and
                    // whose content is the extension's control.
                    TabItem newTab = new TabItem();
                    // Each tab gets its own newly built style that uses the resolved colors.
                    SetTabItemStyle( newTab, colorValue);
                    newTab.Header = tabControl.Settings.TabName;
                    newTab.Content = tabControl.Control;
                    _tabs.Add(newTab);
                }
            }
            catch ( Exception initEx)
            {
                // Any error outside the per-extension handling is reported as Fatal. The finally
                // block still runs.
                ErrorHandler(initEx, Message.MessageType.Fatal);
            }
            finally
            {
                //Remove invalid tabs.
                for ( int idx = _tabs.Count - 1; idx>= 0; --idx)
                {
                    // Tabs whose control was null are removed here. This also applies after a
                    // fatal error, leaving only tabs with content.
                    if (_tabs[idx].Content == null)
                        _tabs.RemoveAt(idx);
                }
                
                //Set the Extension_MessageCallback to all the active extensions (even if the init failed)
                foreach (var extension in _loadedExtensions)
                {
                    // Because of the finally block, the handler is attached even after a fatal
                    // error. It is removed first, so a repeated call does not pass an extension's
                    // messages on twice.
                    extension.MessageCallback -= Extension_MessageCallback;
                    extension.MessageCallback += Extension_MessageCallback;
                }
            }
        }

        /// <summary>
        /// Sets the style for a single tab item.
        /// </summary>
        /// <param name="tab">The tab item, which should be modified.</param>
        /// <param name="colorValues">The to be used color values.</param>
        private void SetTabItemStyle(TabItem tab, TargetBrowserColors colorValues)
        {
            // The header presenter shows the TabItem's Header in the text color, centered, with 12
            // px horizontal and 2 px vertical margins.
            FrameworkElementFactory headerTemp = new FrameworkElementFactory(typeof(ContentPresenter));
            headerTemp.SetValue(TabItem.ForegroundProperty, new SolidColorBrush(colorValues.TextColor));
            headerTemp.SetValue(ContentPresenter.VerticalAlignmentProperty, VerticalAlignment.Center);
            headerTemp.SetValue(ContentPresenter.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            headerTemp.SetValue(ContentPresenter.ContentSourceProperty, "Header");
            headerTemp.SetValue(ContentPresenter.MarginProperty, new Thickness(12, 2, 12, 2));

            FrameworkElementFactory gridTemp = new FrameworkElementFactory(typeof(Grid));
            gridTemp.AppendChild(headerTemp);

            // A Border with the light background wraps the Grid that holds the header presenter.
            // It forms the whole visual tree of the tab.
            FrameworkElementFactory borderTemp = new FrameworkElementFactory(typeof(Border));
            borderTemp.Name = "Border";
            // The Border is named "Border" because the IsSelected setter addresses it through
            // TargetName.
            borderTemp.SetValue(Border.NameProperty, "Border");
            borderTemp.SetValue(Border.BackgroundProperty, new SolidColorBrush(colorValues.ControlLightBackground));
            borderTemp.SetValue(Border.BorderThicknessProperty, new Thickness(0));
            borderTemp.SetValue(Border.MarginProperty, new Thickness(0, 0, 2, 0));
            borderTemp.SetValue(Border.SnapsToDevicePixelsProperty, true);
            borderTemp.AppendChild(gridTemp);

            // When the tab is selected, this setter replaces the Border background with the
            // selection color. When the tab is deselected, the trigger restores the light
            // background.
            System.Windows.Setter borderIsSelectedSetter = new Setter();
            borderIsSelectedSetter.TargetName = "Border";
            borderIsSelectedSetter.Property = Border.BackgroundProperty;
            borderIsSelectedSetter.Value = new SolidColorBrush(colorValues.SelectionColor);

            System.Windows.Trigger isSelectedTrigger = new System.Windows.Trigger();
            isSelectedTrigger.Property = TabItem.IsSelectedProperty;
            isSelectedTrigger.Value = true;
            isSelectedTrigger.Setters.Add(borderIsSelectedSetter);

            // The template replaces the default TabItem look entirely. Only the Border, the Grid
            // and the header presenter are drawn.
            ControlTemplate temp = new ControlTemplate();
            temp.TargetType = typeof(TabItem);
            temp.VisualTree = borderTemp;
            temp.Triggers.Add(isSelectedTrigger);

            Setter templateSetter = new Setter();
            templateSetter.Property = TabItem.TemplateProperty;
            templateSetter.Value = temp;

            // The template is applied through a Style setter rather than directly, so it arrives
            // by way of the Style property.
            Style style = new Style();
            style.TargetType = typeof( TabItem);
            style.Setters.Add(templateSetter);

            tab.Style = style;
        }

        /// <summary>
        /// Goes the loaded extensions and calls extension.CloseControl()
        /// </summary>
        public void CloseExtensions()
        {
            // Extensions never returns null, so this check does not stop the loop.
            if (this.Extensions == null)
                return;

            foreach (var extension in this.Extensions)
            {
                if (extension != null)
                {
                    try
                    {
                        // If OnCloseControl throws, the handler detach on the next line is
                        // skipped. The error is reported and the next extension is still closed.
                        extension.OnCloseControl();
                        extension.MessageCallback -= Extension_MessageCallback;
                    }
                    catch( Exception ex)
                    {
                        // _loadedExtensions is not cleared, so the closed extensions are still
                        // listed afterwards.
                        ErrorHandler(new Exception(
                            string.Format(
                                "Extension {0} could not be closed without errors.", 
                                extension.Name), ex), 
                                Message.MessageType.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Find an extension by a specific extension tab name.
        /// </summary>
        /// <param name="name">Name of extension</param>
        /// <returns>Null or the extension</returns>
        public ITargetBrowserExtension FindExtensionByTabName(string name)
        {
            // Returns the first extension, in load order, that owns a tab with exactly this name
            // (case-sensitive ordinal ==). It returns null when no tab matches.
            try
            {
                foreach (ITargetBrowserExtension extension in _loadedExtensions)
                {
                    foreach (ExtensionTabControl tabControl in extension.TabControls)
                    {
                        // All of an extension's tab controls are checked, including disabled or
                        // unselected ones.
                        if (tabControl.Settings.TabName == name)
                            return extension;
                    }
                }
                
                return null;
            }
            catch( Exception ex)
            {
                // An exception while walking the tab controls is reported as Fatal, and the method
                // returns null.
                ErrorHandler(ex, Message.MessageType.Fatal);
                return null;
            }
        }

        /// <summary>
        /// Fatal is the default type when the caller does not give one.
        /// </summary>
        private void ErrorHandler( Exception err, Message.MessageType type = Message.MessageType.Fatal)
        {
            if (MessageCallback != null)
            {
                // Sends the outer message with the given type, using this model as the sender.
                MessageCallback(this, new MessageEventArgs(new Message(type, err.Message)));
                // Only one level of inner exception is reported, as a separate trace message.
                if ( err.InnerException != null)
                    MessageCallback(this, new MessageEventArgs(Message.Trace(err.InnerException.Message)));
            }
        }
        #endregion
    }
}
