/*
 * Offers a decimal mark as a wizard list entry: the data is the mark string itself, while the
 * shown text is a separate label given to the constructor, so the displayed label can differ from
 * the stored value.
 */
using WizardBaseNS = TwinCAT.Measurement.WizardBase;
using Scope2NS = TwinCAT.Scope2;
using AdsErrorNS = TF6420DBSrv.Errors;
namespace TwinCAT.Measurement.Scope.API.Export
{
   public partial class DecimalMarkScrollData : WizardBaseNS.ScrollData<string>
   {
      private readonly string viewText;
      
      public DecimalMarkScrollData(string data, string text) : base(data)
      {
         this.viewText = text;
      }

      #region properties ------------------------------------------------------

      #region Text --------------------------------------------------------------
      public override string Text => this.viewText;
      #endregion Text

      #endregion Properties
   }
}
