/*
 * Lists database tables by name with a table icon; the derived entry stands for new tables, takes
 * its name from a resource and replaces the icon after the base constructor has run.
 */
namespace TwinCAT.Measurement.Scope.API.Export
{
   using TwinCAT.Measurement.Scope.API.Properties;

   public class DataBaseTableScrollData : WizardBase.ScrollData<string>
   {
      internal DataBaseTableScrollData(string data) : base(data)
      {

         this.IconName = "DBTable";
      }
   }

   public class DataBaseNewTableScrollData : DataBaseTableScrollData
   {
      internal DataBaseNewTableScrollData():base(Resource.DataBaseNewTableScrollData_DataBaseNewTableScrollData_New_Tables)
      {

         this.IconName = "DBNewTable";
      }
   }
}
