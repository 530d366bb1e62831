/*
 * Wraps a database type value as a scroll item, with no behaviour added beyond the base.
 */
using TwinCAT.Measurement.WizardBase;

namespace TwinCAT.Measurement.Scope.API.Export
{
    public class DataBaseTypeScrollData : ScrollData<DataBaseType>
    {

        internal DataBaseTypeScrollData(DataBaseType data) :
            base(data)
        {
        }


    }
}
