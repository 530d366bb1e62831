/*
 * Wraps a database type as a wizard list entry without overrides.
 */
namespace TwinCAT.Measurement.Scope.API.Export
{
   public class DataBaseTypeScrollData : WizardBase.ScrollData<DataBaseType>
   {
      internal DataBaseTypeScrollData(DataBaseType data) : base(data)
      {
      }

   }
}
