/*
 * Shows database info as a list entry with a DB icon; the caller's flag decides whether it can be
 * selected.
 */
namespace TwinCAT.Measurement.Scope.API.Export
{
   public class DataBaseInfoScrollData : WizardBase.ScrollData<DataBaseInfo>
   {
      internal DataBaseInfoScrollData(DataBaseInfo Data, bool Chooseable) : base(Data)
      {
         this.Selectable = Chooseable;
         this.IconName = "DB";
      }

   }
}
