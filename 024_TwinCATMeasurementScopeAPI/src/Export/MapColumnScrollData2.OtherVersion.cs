/*
 * Gives a column item a mapping status, which MapTableScrollData2 assigns while evaluating its
 * columns. OK and Warning each get their own icon. Every other status, None included, shows the
 * error icon.
 */
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.API.Export
{
    public class MapColumnScrollData2 : MapColumnScrollData
    {
        private Status _MapingStatus;
        public MapColumnScrollData2(DataBaseColumnDefintion Column, Scope2DataType DataType) :
            base(Column, DataType)
        { }

        internal Status MapingStatus
        {
            get
            {
                return _MapingStatus;
            }
            set
            {
                // The icon changes only with the status. The field starts at None, so assigning
                // None first leaves the icon untouched.
                if(value != _MapingStatus)
                {
                    _MapingStatus = value;
                    switch(MapingStatus)
                    {
                        case Status.OK:
                            IconName = "StatusOK";
                            break;
                        case Status.Warning:
                            IconName = "StatusWarning";
                            break;
                        default:
                            IconName = "StatusError";
                            break;
                    }
                }
            }
        }
    }
}
