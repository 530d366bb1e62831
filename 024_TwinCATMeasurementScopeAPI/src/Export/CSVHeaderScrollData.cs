/*
 * Wraps a CSV header configuration as a wizard list entry whose shown text is the label passed to
 * the constructor, not anything read from the configuration.
 */
using WizardBaseNS = TwinCAT.Measurement.WizardBase;
using ModelNS = TwinCAT.Measurement.Scope.API.Model;
using Scope2NS = TwinCAT.Scope2;
using SampleDataNS = TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.API.Export
{
   public partial class CSVHeaderScrollData : WizardBaseNS.ScrollData<SampleDataNS.HeaderKonfig>
   {
      private readonly string viewText;
      
      public CSVHeaderScrollData(SampleDataNS.HeaderKonfig data, string text) : base(data)
      {
         this.viewText = text;
      }


      public override string Text => this.viewText;
   }
}
