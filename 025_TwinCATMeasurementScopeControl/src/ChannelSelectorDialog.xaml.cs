/*
 * Window code-behind for choosing channels, driven entirely by a SelectChannelsDialog_VM held as
 * DataContext. Each constructor hooks DataContextChanged and then assigns the view model, so the
 * handler subscribes to its FinishView event. When the view model raises FinishView, the window
 * turns its ControlResult into DialogResult and closes. Colours live in a resource dictionary
 * addressed by a static pack URI: construction writes a light default scheme, and SetColors can
 * overwrite it afterwards. SelectAll and GetSelectedChannels just forward to the view model.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TwinCAT.Measurement.ControlBase;
using Color = System.Windows.Media.Color;

namespace TwinCAT.Measurement.Scope.Control
{
    /// <summary>
    /// Interaction logic for SelectChannelsDialog.xaml
    /// </summary>
    public partial class SelectChannelsDialog : Window
    {
        public SelectChannelsDialog(string filePath, List<string> selectedChannels)
        {
            // The handler must be attached before DataContext is assigned; in the reverse order
            // the change event is missed and FinishView would never close the window.
            this.DataContextChanged += this.SelectChannelsDialog_DataContextChanged;
            this.DataContext = new SelectChannelsDialog_VM(filePath, selectedChannels);

            this.InitializeComponent();
            this.UpdateColor();
        }

        public SelectChannelsDialog(SelectChannelsDialog_VM selectDialogVM)
        {
            this.DataContextChanged += this.SelectChannelsDialog_DataContextChanged;
            this.DataContext = selectDialogVM;

            this.InitializeComponent();
            this.UpdateColor();
        }

        private void SelectChannelsDialog_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a SelectChannelsDialog_VM gets hooked; any other DataContext is ignored.
            if(this.DataContext is SelectChannelsDialog_VM vm)
            {
                vm.FinishView += this.SelectChannelsVM_FinishView;
            }
        }

        private void SelectChannelsVM_FinishView(object sender, EventArgs e)
        {
            if(sender is SelectChannelsDialog_VM vm)
            {
                // Only a WinForms OK result maps to true; every other result gives false. Setting
                // DialogResult requires the window to have been opened with ShowDialog.
                this.DialogResult = vm.ControlResult == System.Windows.Forms.DialogResult.OK;
                this.Close();
            }
        }

        /// <summary>
        /// Static, so every dialog instance writes to the same dictionary.
        /// </summary>
        private static Uri resourceUri = UriHelper.CreateAbsolutePackUri(typeof(SelectChannelsDialog).Assembly.GetName(), "layercontrol/view/LayerResourceDict.xaml");

        /// <summary>
        /// Runs on each construction after InitializeComponent. It writes the default light scheme,
        /// e.g. an opaque accent grey of 240,240,240.
        /// </summary>
        private void UpdateColor()
        {
            SharedResourceDictionary.UpdateValue(resourceUri, "ForegroundColor", Brushes.Black);
            SharedResourceDictionary.UpdateValue(resourceUri, "BackgroundColor", Brushes.White);
            SharedResourceDictionary.UpdateValue(resourceUri, "AccentBackgroundColor", new SolidColorBrush(Color.FromArgb(255, 240, 240, 240)));
            SharedResourceDictionary.UpdateValue(resourceUri, "SelectionColor", Brushes.LightBlue);
            SharedResourceDictionary.UpdateValue(resourceUri, "HotColor", Brushes.LightBlue);
        }

        /// <summary>
        /// Each System.Drawing colour is converted channel by channel, alpha included, so
        /// Color.FromArgb(128,255,0,0) becomes a half-transparent red brush. Call it after
        /// construction, because the constructor's UpdateColor would overwrite these values.
        /// </summary>
        public void SetColors(System.Drawing.Color background, System.Drawing.Color foreground, System.Drawing.Color lightBackground, System.Drawing.Color selectionColor, System.Drawing.Color hotColor)
        {
            SharedResourceDictionary.UpdateValue(resourceUri, "BackgroundColor", new SolidColorBrush(Color.FromArgb(background.A, background.R, background.G, background.B)));
            SharedResourceDictionary.UpdateValue(resourceUri, "ForegroundColor", new SolidColorBrush(Color.FromArgb(foreground.A, foreground.R, foreground.G, foreground.B)));
            SharedResourceDictionary.UpdateValue(resourceUri, "AccentBackgroundColor", new SolidColorBrush(Color.FromArgb(lightBackground.A, lightBackground.R, lightBackground.G, lightBackground.B)));
            SharedResourceDictionary.UpdateValue(resourceUri, "SelectionColor", new SolidColorBrush(Color.FromArgb(selectionColor.A, selectionColor.R, selectionColor.G, selectionColor.B)));
            SharedResourceDictionary.UpdateValue(resourceUri, "HotColor", new SolidColorBrush(Color.FromArgb(hotColor.A, hotColor.R, hotColor.G, hotColor.B)));
        }

        public void SelectAll()
        {
            if(this.DataContext is SelectChannelsDialog_VM vm)
            {
                vm.SelectAll();
            }
        }

        public List<string> GetSelectedChannels()
        {
            if(this.DataContext is SelectChannelsDialog_VM vm)
            {
                return vm.GetSelectedChannels();
            }
            // Without a view model the caller still gets an empty list rather than null.
            return new List<string>();
        }
    }
}
