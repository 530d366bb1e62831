/*
 * Holds a drive's link, mode, EtherCAT and axis status for display, and raises ValueChanged with
 * the property name whenever a setter stores a different value. Each setter compares with the
 * stored value first, so assigning the same value again raises no event. Reset pushes defaults
 * through those setters, so listeners hear only about properties that actually changed.
 * TcDMDriveStatusEventArgs is a separate carrier for an old and new integer status pair, and
 * ToString reduces the whole state to a localized online or offline word.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using CalreTra.TcDriveManagerLib.Culture;


namespace CalreTra.TcDriveManagerLib
{
    /// <summary>
    /// Event data for a status transition; the setters are private, so OldStatus and NewStatus stay
    /// fixed after construction.
    /// </summary>
    public class TcDMDriveStatusEventArgs : EventArgs
    {
        public int OldStatus { get;private set; }

        public int NewStatus { get; private set; }

        public TcDMDriveStatusEventArgs(int nOldStatus, int nNewStatus)
	    {
            this.OldStatus = nOldStatus;
            this.NewStatus = nNewStatus;
	    }
    }

    /// <summary>
    /// ExpandableObjectConverter lets a property grid unfold this object's members. The
    /// ReadOnly(true) attributes below only stop the grid from editing them; code can still use the
    /// public setters.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(System.ComponentModel.ExpandableObjectConverter))]
    public class TcDMDriveStatus
    {
        private bool isTcIoItemLinked;
        private bool isTcIoItemDisabled;
        private string linkedTcNcItemPathChnA;
        private string linkedTcNcItemPathChnB;
        private bool isDriveOnline;
        private string offlineReason;

        private bool isTcInConfigMode;

        private bool isTcInRunMode;

        private bool noDescription;

        private bool isSciDescribed;

        private string scifullPath;

        private EcSlaveState etherCATState;

        private int axisStateChnA;

        private int axisStateChnB;

        /// <summary>
        /// Uses the PropertyChangedEventHandler signature, but the event is named ValueChanged, so
        /// subscribers must attach to this event by name rather than through
        /// INotifyPropertyChanged.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler ValueChanged;

        [ReadOnly(true)]
        public bool IsTcIoItemLinked
        {
            get
            {
                return isTcIoItemLinked;
            }
            set
            {
                // This guard is why repeated polling with an unchanged value is silent; for
                // example, setting false twice in a row raises at most one event.
                if (isTcIoItemLinked == value)
                {
                    return;
                }

                isTcIoItemLinked = value;
                OnPropertyChanged("IsTcIoItemLinked");
            }
        }

        [ReadOnly(true)]
        public bool IsTcIoItemDisabled
        {
            get
            {
                return isTcIoItemDisabled;
            }
            set
            {
                if (isTcIoItemDisabled == value)
                {
                    return;
                }

                isTcIoItemDisabled = value;
                OnPropertyChanged("IsTcIoItemDisabled");
            }
        }

        [ReadOnly(true)]
        public string LinkedTcNcItemPathChnA
        {
            get
            {
                return linkedTcNcItemPathChnA;
            }
            set
            {
                // String inequality compares characters, not references, so a new string with the
                // same text raises nothing. Null and string.Empty count as different, so the first
                // Reset after construction raises for both path properties.
                if (linkedTcNcItemPathChnA != value)
                {
                    linkedTcNcItemPathChnA = value;
                    OnPropertyChanged("LinkedTcNcItemPathChnA");
                }
            }
        }

        [ReadOnly(true)]
        public string LinkedTcNcItemPathChnB
        {
            get
            {
                return linkedTcNcItemPathChnB;
            }
            set
            {
                if (linkedTcNcItemPathChnB != value)
                {
                    linkedTcNcItemPathChnB = value;
                    OnPropertyChanged("LinkedTcNcItemPathChnB");
                }
            }
        }

        [ReadOnly(true)]
        public bool IsDriveOnline
        {
            get
            {
                return isDriveOnline;
            }
            set
            {
                if (isDriveOnline == value)
                {
                    return;
                }

                isDriveOnline = value;
                OnPropertyChanged("IsDriveOnline");
            }
        }

        /// <summary>
        /// Hidden from property grids, and only code in this assembly can set it. Reset does not
        /// touch it, so the last reason survives a reset.
        /// </summary>
        [Browsable(false)]
        public string OfflineReason
        {
            get
            {
                return this.offlineReason;
            }
            internal set
            {
                if (offlineReason == value)
                {
                    return;
                }
                offlineReason = value;
                OnPropertyChanged("OfflineReason");
            }
        }

        [ReadOnly(true)]
        public bool IsTcInConfigMode
        {
            get
            {
                return isTcInConfigMode;
            }
            set
            {
                if (isTcInConfigMode == value)
                {
                    return;
                }

                isTcInConfigMode = value;
                OnPropertyChanged("IsTcInConfigMode");
            }
        }

        [ReadOnly(true)]
        public bool IsTcInRunMode
        {
            get
            {
                return isTcInRunMode;
            }
            set
            {
                if(isTcInRunMode == value)
                {
                    return;
                }

                isTcInRunMode = value;
                OnPropertyChanged("IsTcInRunMode");
            }
        }

        [ReadOnly(true)]
        public bool NoDescription
        {
            get
            {
                return noDescription;
            }
            set
            {
                if (noDescription == value)
                {
                    return;
                }

                noDescription = value;
                OnPropertyChanged("NoDescription");
            }
        }

        [ReadOnly(true)]
        public bool IsSciDescribed
        {
            get
            {
                return isSciDescribed;
            }
            set
            {
                if (isSciDescribed == value)
                {
                    return;
                }

                isSciDescribed = value;
                OnPropertyChanged("IsSciDescribed");
            }
        }

        [ReadOnly(true)]
        public string ScifullPath
        {
            get
            {
                return scifullPath;
            }
            set
            {
                if (scifullPath == value)
                {
                    return;
                }
                scifullPath = value;
                OnPropertyChanged("ScifullPath");
            }
        }

        [ReadOnly(true)]
        public EcSlaveState EtherCATState
        {
            get
            {
                return etherCATState;
            }
            set
            {
                // Whether an event fires depends on how EcSlaveState defines Equals, called on the
                // stored value.
                if (etherCATState.Equals(value) == true)
                {
                    return;
                }

                etherCATState = value;
                OnPropertyChanged("EtherCATState");
            }
        }
 
        [ReadOnly(true)]
        public int AxisStateChnA 
        {
            get
            {
                return axisStateChnA;
            }
            set
            {
                // Axis states are plain integers compared by value; a change from 0 to any other
                // number raises AxisStateChnA.
                if (axisStateChnA != value)
                {
                    axisStateChnA = value;
                    OnPropertyChanged("AxisStateChnA");
                }
            }
        }

        [ReadOnly(true)]
        public int AxisStateChnB
        {
            get
            {
                return axisStateChnB;
            }
            set
            {
                if (axisStateChnB != value)
                {
                    axisStateChnB = value;
                    OnPropertyChanged("AxisStateChnB");
                }
            }
        }

        private void OnPropertyChanged(string name)
        {
            // The event is raised only when at least one handler is attached. The sender is this
            // status object and the argument carries just the property name, so handlers must read
            // the new value back from the object.
            if (ValueChanged != null)
            {
                this.ValueChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Each assignment goes through its setter, so at most one event is raised per property,
        /// and only where the value differs from its default. NoDescription resets to true, unlike
        /// the other flags, so a freshly reset status reports that no description is present.
        /// </summary>
        public void Reset()
        {
            IsTcIoItemLinked = false;
            IsTcIoItemDisabled = false;
            LinkedTcNcItemPathChnA = string.Empty;
            LinkedTcNcItemPathChnB = string.Empty;
            IsDriveOnline = false;
            IsTcInConfigMode = false;
            IsTcInRunMode = false;
            NoDescription = true;
            IsSciDescribed = false;
            ScifullPath = string.Empty;
            // A new EcSlaveState is built from 0; the setter then compares it with Equals against
            // the current state before deciding whether to notify.
            EtherCATState = new EcSlaveState(0);
            AxisStateChnA = 0;
            AxisStateChnB = 0;
        }

        /// <summary>
        /// The text depends only on the isDriveOnline field, read directly without the property.
        /// Every other flag is ignored, so two statuses that differ elsewhere print the same word.
        /// </summary>
        public override string ToString()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if (this.isDriveOnline)
            {
                sb.Append(Strings.Online);
            }
            else
            {
                sb.Append(Strings.Offline);
            }
            return sb.ToString();
        }
    }
}
