namespace TwinCAT.Measurement.Scope.Control
{
    /// <summary>
    /// Interaction logic for DataScoutInputV.xaml
    /// </summary>
    public partial class DataScoutInputV
    {
        #region Constructors
        /// <summary>
        /// The markup is an empty UserControl, so this view starts with no content.
        /// </summary>
        public DataScoutInputV() => InitializeComponent();
        #endregion
    }
}
