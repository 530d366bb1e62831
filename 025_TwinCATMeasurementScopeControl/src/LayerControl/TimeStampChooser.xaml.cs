/*
 * WPF user control that exposes its state as dependency properties so a parent view can bind them:
 * header text and its visibility, the tree items to choose from, the selected item and a license
 * state. Every property is registered with the same metadata from
 * SetDefaultFrameworkPropertyMetadata, which makes bindings two-way and pushes each change to the
 * source as it happens. Enter in a text box commits its text binding immediately.
 */
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using TwinCAT.Measurement.ControlBaseModels.CheckTree;
using TwinCAT.Measurement.Scope.API;

namespace TwinCAT.Measurement.Scope.Control.LayerControl
{
    /// <summary>
    /// Interaction logic for TimeStampChooser.xaml
    /// </summary>
    public partial class TimeStampChooser : UserControl
    {
        public TimeStampChooser()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Updates the binding source when Enter is pressed
        /// </summary>
        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (sender is TextBox tb && e.Key == Key.Enter)
                tb.GetBindingExpression(TextBox.TextProperty).UpdateSource();
        }


        /// <summary>
        /// These CLR wrappers only get and set the dependency properties, and WPF bindings write
        /// the values directly without calling them, so any logic that must run on change belongs
        /// in property metadata callbacks, not in these setters.
        /// </summary>
        public string Header
        {
            get => (string)GetValue(HeaderProperty);
            set => SetValue(HeaderProperty, value);
        }
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header", typeof(string), typeof(TimeStampChooser),
                SetDefaultFrameworkPropertyMetadata("Choose Time"));



        public bool ShowHeader
        {
            get => (bool)GetValue(ShowHeaderProperty);
            set => SetValue(ShowHeaderProperty, value);
        }
        public static readonly DependencyProperty ShowHeaderProperty =
            DependencyProperty.Register("ShowHeader", typeof(bool), typeof(TimeStampChooser),
                SetDefaultFrameworkPropertyMetadata(false));






        public ObservableCollection<ITreeElementItem> PossibleElements
        {
            get => (ObservableCollection<ITreeElementItem>)GetValue(PossibleElementsProperty);
            set => SetValue(PossibleElementsProperty, value);
        }
        public static readonly DependencyProperty PossibleElementsProperty =
            DependencyProperty.Register("PossibleElements", typeof(ObservableCollection<ITreeElementItem>), typeof(TimeStampChooser),
                SetDefaultFrameworkPropertyMetadata(null));




        /// <summary>
        /// Being two-way by default, a selection made inside the control is written back to the
        /// bound source as soon as it changes.
        /// </summary>
        public ITreeElementItem SelectedElementItem
        {
            get => (ITreeElementItem)GetValue(SelectedElementItemProperty);
            set => SetValue(SelectedElementItemProperty, value);
        }
        public static readonly DependencyProperty SelectedElementItemProperty =
            DependencyProperty.Register("SelectedElementItem", typeof(ITreeElementItem), typeof(TimeStampChooser),
                SetDefaultFrameworkPropertyMetadata(null));


        /// <summary>
        /// Reads as LayerLicenseState.Full when nothing binds or sets it.
        /// </summary>
        public LayerLicenseState LayerLicenseState
        {
            get => (LayerLicenseState)GetValue(LayerLicenseStateProperty);
            set => SetValue(LayerLicenseStateProperty, value);
        }
        public static readonly DependencyProperty LayerLicenseStateProperty =
            DependencyProperty.Register("LayerLicenseState", typeof(LayerLicenseState), typeof(TimeStampChooser),
                SetDefaultFrameworkPropertyMetadata(LayerLicenseState.Full));

        /// <summary>
        /// Shared by all five registrations here. BindsTwoWayByDefault means a binding without an
        /// explicit Mode flows both ways, and the PropertyChanged trigger updates the source on
        /// every change; a binding that sets Mode or UpdateSourceTrigger itself overrides these
        /// defaults.
        /// </summary>
        internal static FrameworkPropertyMetadata SetDefaultFrameworkPropertyMetadata(object value)
        {
            return new FrameworkPropertyMetadata(value)
            {
                BindsTwoWayByDefault = true,

                DefaultUpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };
        }

    }
}
