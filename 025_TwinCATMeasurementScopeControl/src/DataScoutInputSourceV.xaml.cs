namespace TwinCAT.Measurement.Scope.Control
{
    /// <summary>
    /// Interaction logic for DataScoutInputSourceV.xaml
    /// </summary>
    public partial class DataScoutInputSourceV
    {
        #region Constructor 
        /// <summary>
        /// The XAML declares no children, so this view shows nothing by itself.
        /// </summary>
        public DataScoutInputSourceV() => InitializeComponent();
        #endregion
    }
}
