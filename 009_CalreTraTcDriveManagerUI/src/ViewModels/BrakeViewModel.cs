using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;
using Privalix.TcDriveUICommon.ViewModels;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    /// <summary>
    /// ViewModel for BrakeViewModel
    /// </summary>
    public class BrakeViewModel : TechnicalDataViewModel
    {
        /// <summary>
        /// The ds brake type
        /// </summary>
        DSBrakeType dSBrakeType;
        /// <summary>
        /// Type of the dm brake
        /// </summary>
        DMBrakeType dmBrakeType;

        /// <summary>
        /// ViewModel for BrakeViewModel
        /// </summary>
        /// <param name="dmBrakeType">Type of the dm brake.</param>
        public BrakeViewModel(DMBrakeType dmBrakeType)
        {
            if (dmBrakeType != null)
            {
                this.dmBrakeType = dmBrakeType;
                // If DatabaseType is null, Name and Info stay unset, but the technical data is
                // still filled from dmBrakeType.
                this.dSBrakeType = dmBrakeType.DatabaseType;
                if (dSBrakeType != null)
                {
                    Name = dSBrakeType.OrderCode;
                    Info = dSBrakeType.BrakeType.ToString();
                }
                FillTechnicalData();
            }
        }

        /// <summary>
        /// Gets the DM brake.
        /// </summary>
        /// <value>The DM brake.</value>
        public DMBrakeType DMBrake
        {
            get
            {
                return dmBrakeType;
            }
        }

        /// <summary>
        /// Fills the technical data.
        /// </summary>
        protected override void FillTechnicalData()
        {
            // The list is cleared first, so repeated calls rebuild the list rather than append
            // duplicates.
            TechnicalDatas.Clear();

            if (dmBrakeType != null)
            {
                foreach (DSParameterType parameter in dmBrakeType.DatabaseParameters)
                {
                    // Each database parameter of the brake becomes one row. An empty
                    // DatabaseParameters yields an empty list.
                    TechnicalDatas.Add(new TechnicalMotorDataItemViewModel(parameter));
                }
            }
        }
    }
}
