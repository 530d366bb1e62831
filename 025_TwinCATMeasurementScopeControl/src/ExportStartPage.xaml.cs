namespace TwinCAT.Measurement.Scope.Control
{
    /****************************************************************************/
    /// <summary>
    /// User Control for the data export start page 
    /// </summary>
    public partial class ExportStartPage
    {
        #region Ctor 
        /// <summary>
        /// Creates an instance of ExportStartPage
        /// </summary>
        public ExportStartPage()
        {
            // Loads the XAML for this page. It must run before any member use.
            InitializeComponent();
        }
        #endregion
    }
}
