/*
 * Table-name scroll items for database export: a plain table item with the table icon, and a fixed
 * "New Tables" entry with its own icon.
 */
using TwinCAT.Measurement.WizardBase;

namespace TwinCAT.Measurement.Scope.API.Export
{
    public class DataBaseTableScrollData : ScrollData<string>
    {
        internal DataBaseTableScrollData(string data) :
            base(data)
        {
            IconName = "DBTable";
        }
    }

    public class DataBaseNewTableScrollData : DataBaseTableScrollData
    {
        internal DataBaseNewTableScrollData() :
            base("New Tables")
        {
            this.IconName = "DBNewTable";
        }
    }
}
