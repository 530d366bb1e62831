/*
 * Wraps database info as a scroll item with the database icon. The internal constructor's caller
 * decides whether the item can be chosen.
 */
using TwinCAT.Measurement.WizardBase;

namespace TwinCAT.Measurement.Scope.API.Export
{
    public class DataBaseInfoScrollData : ScrollData<DataBaseInfo>
    {
        internal DataBaseInfoScrollData(DataBaseInfo Data, bool Chooseable) :
            base(Data)
        {
            this.Chooseable = Chooseable;
            IconName = "DB";
        }


    }
}
