/*
 * Hosts the transformation editor. It creates the view model, sets it as DataContext before the
 * XAML loads, then hands the same object to the child control.
 */
using System.Windows;
using System.Windows.Controls;

namespace TwinCAT.Scope2.Tools.Dialogs.UnitDictionaryEditor
{
    /// <summary>
    /// Interaction logic for TransformationEditorTab.xaml
    /// </summary>
    public partial class TransformationEditorTab : UserControl
    {
        public TransformationEditorTab()
        {
            TransformationEditorViewModel tevm = new TransformationEditorViewModel();
            this.DataContext = tevm;
            InitializeComponent();
            this.ChildControl.DataContext = this.DataContext;

        }
    }
}
