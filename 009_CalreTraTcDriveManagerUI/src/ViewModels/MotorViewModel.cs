/*
 * Presents one drive motor and its database motor type as technical data. The constructor runs
 * only when the motor and its database type both exist. It copies vendor, rotary, synchronous, AC
 * and brake flags once, then builds the technical data list. Name, Info, ShaftType and
 * HasMotorFeedback are computed from the database type on each read and fall back to empty or
 * Unknown without it. FillTechnicalData filters the motor's database parameters and adjusts two
 * curve diagrams before listing them.
 */
using System.Windows;
using Privalix.TcDriveCommon.Systems;
using CalreTra.TcDriveBase;
using CalreTra.TcDriveManagerLib;
using CalreTra.TcDriveManagerUI.Culture;

namespace CalreTra.TcDriveManagerUI.ViewModels
{
    public class MotorViewModel : TechnicalDataViewModel
    {
        /// <summary>
        /// dsMotor stays null when dmMotor or its DatabaseType is null; all copied flags then stay
        /// false and no technical data is filled.
        /// </summary>
        private DMMotorType dmMotor;
        private DSMotorType dsMotor;
        private string vendorName;
        private bool isRotary;
        private bool isSynchron;
        private bool hasMotorBrake;
        private bool isAcMotor;

        public MotorViewModel(DMMotorType dmMotor)
        {
            this.dmMotor = dmMotor;
            if(dmMotor != null
                && dmMotor.DatabaseType != null)
            {
                this.dsMotor = dmMotor.DatabaseType;
                this.vendorName = dsMotor.VendorName;
                this.isRotary = dsMotor.IsRotary;
                // True only for SyncRot and BLDCRot construct types; AsyncRot and all others give
                // false.
                this.isSynchron = (dsMotor.ConstructType == ConstrTypeType.SyncRot ||
                                   dsMotor.ConstructType == ConstrTypeType.SyncRot ||
                                   dsMotor.ConstructType == ConstrTypeType.BLDCRot);
                this.isAcMotor = dsMotor.IsAc;
                this.hasMotorBrake = dsMotor.HasBrake;
                // Called only inside this null check, because FillTechnicalData dereferences
                // dmMotor without checking it.
                this.FillTechnicalData();
            }
        }


        public DMMotorType DMMotor => this.dmMotor;

        public DSMotorType Motor => this.dsMotor;

        public bool IsSynchronous => this.isSynchron;

        public bool IsRotary => this.isRotary;

        public string VendorName => this.vendorName;

        /// <summary>
        /// The order code of the database motor, or an empty string when there is none.
        /// </summary>
        public override string Name
        {
            get
            {
                if (this.dsMotor != null)
                {
                    return this.dsMotor.OrderCode;
                }
                else
                {
                    return "";
                }
            }
        }
        public bool IsAcMotor => this.isAcMotor;

        /// <summary>
        /// Unlike the copied flags, this is read from dsMotor on each call; a null or empty
        /// feedback type string gives false.
        /// </summary>
        public bool HasMotorFeedback => this.dsMotor != null && !string.IsNullOrEmpty(this.dsMotor.MotorfeedbackType);
        
        public bool HasMotorBrake => hasMotorBrake;

        /// <summary>
        /// Clears and rebuilds the list, giving one item per database parameter in list order,
        /// except for the names excluded below; nothing is added when DatabaseParameters is null.
        /// </summary>
        protected override void FillTechnicalData()
        {
            this.TechnicalDatas.Clear();
            if (dmMotor.DatabaseParameters != null)
            {
                foreach (DSParameterType parameter in dmMotor.DatabaseParameters)
                {
                    // Parameters with any of these names get no item in the list.
                    if (parameter.Name == DataNameType.Iprms ||
                        parameter.Name == DataNameType.Inrms ||
                        parameter.Name == DataNameType.MnUnrms ||
                        parameter.Name == DataNameType.RatedTorqueFieldWeak ||
                        parameter.Name == DataNameType.SpeedAtConstantPower ||
                        parameter.Name == DataNameType.Nmax ||
                        parameter.Name == DataNameType.PeakCurrentPerUnit ||
                        parameter.Name == DataNameType.RatedDcLinkVoltage ||
                        parameter.Name == DataNameType.PoleCount ||
                        parameter.Name == DataNameType.PoleNumber ||
                        parameter.Name == DataNameType.FeedBackResulation1 ||
                        parameter.Name == DataNameType.FeedBackResulation2 ||
                        parameter.Name == DataNameType.UpperLimitTemperatureContact ||
                        parameter.Name == DataNameType.LowerLimitTemperatureContact)
                    {
                        continue;
                    }
                    else
                    {
                        TechnicalMotorDataItemViewModel td = new TechnicalMotorDataItemViewModel(parameter);
                        // For the two maximum-field curves, a point at x 0 and y equal to
                        // DiagramHeight is put in front of the existing points. For example, with
                        // height 100 and first point (5, 40), the list starts (0, 100), (5, 40).
                        // Points is then raised as changed, because the list was modified in
                        // place.
                        if(parameter.Name == DataNameType.IdCurveMaximumField || parameter.Name == DataNameType.IqCurveMaximumField)
                        {
                            td.CharacteristicDiagram.Points.Insert(0, new Point(0, td.CharacteristicDiagram.DiagramHeight));
                            td.CharacteristicDiagram.RaisePropertyChanged("Points");
                        }
                        this.TechnicalDatas.Add(td);
                    }
                }
            }
        }

        /// <summary>
        /// The text depends on the AC flag, construct type and rotary flag. An empty string results
        /// when there is no database motor, for non-rotary AsyncRot, for other AC construct types,
        /// and for non-AC types other than BLDCRot.
        /// </summary>
        public override string Info
        {
            get
            {
                if (this.dsMotor != null)
                {
                    if (this.dsMotor.IsAc)
                    {
                        if (this.dsMotor.ConstructType == ConstrTypeType.SyncRot ||
                            this.dsMotor.ConstructType == ConstrTypeType.BLDCRot ||
                            this.dsMotor.ConstructType == ConstrTypeType.SyncRot)
                        {
                            if (this.dsMotor.IsRotary)
                            {
                                return Strings.Rotary_synchronous_AC_motor;
                            }
                            else
                            {
                                return Strings.Linear_synchronous_AC_motor;
                            }
                        }
                        else if ((this.dsMotor.ConstructType == ConstrTypeType.AsyncRot ||
                                 this.dsMotor.ConstructType == ConstrTypeType.AsyncRot) &&
                                 this.dsMotor.IsRotary)
                        {
                            string connectionTypeStr = null;
                            // Without asynchronous AC database data, the text without a connection
                            // type is returned.
                            if (this.dmMotor.AsynchronAcMotorDatabase != null)
                            {
                                connectionTypeStr = this.dmMotor.AsynchronAcMotorDatabase.ConnectionType.ToString();
                            }
                            if(!string.IsNullOrEmpty(connectionTypeStr))
                            {
                                return Strings.Rotary_asynchronous_AC_motor_1 + connectionTypeStr;
                            }
                            else
                            {
                                return Strings.Rotary_asynchronous_AC_motor;
                            }
                        }
                    }
                    else
                    {
                       // For non-AC motors, only BLDCRot yields a description.
                       if(this.dsMotor.ConstructType == ConstrTypeType.BLDCRot)
                       {
                           if (this.dsMotor.IsRotary)
                           {
                               return Strings.Rotory_brushless_DC_motor;
                           }
                           else
                           {
                               return Strings.Linear_brushless_DC_motor;
                           }
                       }
                    }
                }
                return "";
            }
        }
        
        /// <summary>
        /// Unknown when there is no database motor.
        /// </summary>
        public PrivalixMotorShaft ShaftType
        {
            get
            {
                if (this.dsMotor != null)
                {
                    return this.dsMotor.ShaftType;
                }
                return PrivalixMotorShaft.Unknown;
            }
        }
    }
}
