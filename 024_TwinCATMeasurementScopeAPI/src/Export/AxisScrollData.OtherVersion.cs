/*
 * Wraps an axis group as a scroll item that shows the group's name, with an icon chosen from the
 * axes the group contains.
 */
using System.Linq;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.WizardBase;

namespace TwinCAT.Measurement.Scope.API.Export
{
    public class AxisScrollData : ScrollData<AxisGroup>
    {
        public AxisScrollData(AxisGroup data) :
            base(data)
        {

        }

        public override string IconName
        {
            get
            {
                // The first index or time axis found decides the icon and any other axis kind is
                // skipped. A group with neither, or with no axes at all, gets the XY picture.
                foreach (Axis item in Data.SubMember.OfType<Axis>())
                {
                    if (item is IndexAxis)
                        return "ArrayAxisPicture";
                    else if (item is TimeAxis)
                        return "Y_AxisPicture";
                }
                return "XY_AxisPicture";
            }
        }

        public override string Text
        {
            get
            {
                return Data.Name;
            }
        }

    }
}
