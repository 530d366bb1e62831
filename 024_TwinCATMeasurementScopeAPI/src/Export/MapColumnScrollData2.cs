/*
 * Adds a mapping status to a column-mapping list item; each change of status sets the item's
 * IconName to an OK, warning or error icon.
 */
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.API.Export
{
    /// <summary>
    /// Item of a list
    /// </summary>
    public class MapColumnScrollData2 : MapColumnScrollData

    {
        /// <summary>
        /// Constructor
        /// </summary>
        public MapColumnScrollData2(DataBaseColumnDefintion Column, Scope2DataType DataType)
            : base(Column, DataType)
        {

        }

        /// <summary>
        /// Starts at the default value of Status, and this class sets no IconName until a different
        /// value is assigned.
        /// </summary>
        private Status _MapingStatus;
        
        internal Status MapingStatus
        {
            get
            {
                return _MapingStatus;
            }

            set
            {
                // Assigning the current status again does nothing, so IconName is only rewritten
                // on a real change.
                if (value != _MapingStatus)
                {
                    _MapingStatus = value;
                    switch (MapingStatus)
                    {
                        case Status.OK:
                            this.IconName = "StatusOK";
                            break;
                        case Status.Warning:
                            this.IconName = "StatusWarning";
                            break;
                        // Every status other than OK or Warning, including any added later, gets
                        // the error icon.
                        default:
                            this.IconName = "StatusError";
                            break;

                    }
                }
            }
        }
    }
}
