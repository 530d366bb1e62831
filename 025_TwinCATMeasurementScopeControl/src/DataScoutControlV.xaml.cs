/*
 * Builds its XAML-defined content on construction and exposes the color view model of its embedded
 * dataScoutChart.
 */
namespace TwinCAT.Measurement.Scope.Control
{
    using TwinCAT.Measurement.ControlBaseModels;

    /// <summary>
    /// Interaction logic for DataScoutControlV.xaml
    /// </summary>
    public partial class DataScoutControlV
    {
        #region Constructors
        public DataScoutControlV() : base() => InitializeComponent();
        #endregion
        #region Public Properties
        /// <summary>
        /// Evaluated on every read, so it returns whatever ViewModel dataScoutChart holds at that
        /// moment.
        /// </summary>
        public ColorViewModelBase ColorModel => dataScoutChart.ViewModel;
        #endregion
    }
}
