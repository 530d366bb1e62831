namespace TwinCAT.Scope2.View.ScopeViewControlLib.Controls.Export
{
    using System;
    using System.Windows;

    /// <summary>
    /// Interaction logic for ExportWizardWindow.xaml
    /// </summary>
    public partial class ExportWizardWindow : Window
    {
        public ExportWizardWindow(ScopeViewControl selectedScope)
            :base()
        {
            this.InitializeComponent();
            this.WView.DataContext = new MainExportWizardVM(selectedScope);

            if (this.WView.DataContext is MainExportWizardVM)
            {
                ((MainExportWizardVM)this.WView.DataContext).CloseChanged += new EventHandler(DataContext_CloseChanged);
            }
        }

        public Communications.ExportKonfiguration Result { get; private set; }


        void DataContext_CloseChanged(object sender, EventArgs e)
        {
            MainExportWizardVM vm = sender as MainExportWizardVM;

            if (vm != null && vm.Close)
            {
                this.Result = ((MainExportWizardVM)this.WView.DataContext).ExportKonfig;
                this.DialogResult = new bool?(true);
                this.Close();
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (this.WView.DataContext is MainExportWizardVM)
            {
                ((MainExportWizardVM)this.WView.DataContext).RemovePictures();
            }
        }        
    }
}
