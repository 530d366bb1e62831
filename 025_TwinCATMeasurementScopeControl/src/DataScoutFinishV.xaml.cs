namespace TwinCAT.Measurement.Scope.Control
{
    using System.Windows;
    using System.Windows.Controls;

    /****************************************************************************/
    /// <summary>
    /// Interaction logic for DataScoutFinishV.xaml
    /// </summary>
    public partial class DataScoutFinishV : UserControl
    {
        /************************************************************************/
        /// <summary>
        /// Creates an instance of DataScoutFinishV
        /// </summary>
        public DataScoutFinishV()
        {
            // Loads the XAML and creates the named FinishUc element. Members that use it must run
            // after this call.
            this.InitializeComponent();


        }//--- end of DataScoutFinish() ---//


        /*======================================================================*/

    }//--- end of class DataScoutFinish ---//

}//--- end of namesapce TwinCAT.Measurement.Scope.Control ---//
