/*
 * Shows an image marker as a wizard list entry with a fixed image-marker icon and the marker's
 * name as text, read from the marker on each access.
 */
namespace TwinCAT.Measurement.Scope.API.Export
{
   using TwinCAT.Measurement.Scope.API.Model;
   using WizardBaseNS = TwinCAT.Measurement.WizardBase;

   public class ImageScrollData : WizardBaseNS.ScrollData<ImageMarker>
   {
      public ImageScrollData(ImageMarker imageMarker) : base(imageMarker)
      {
      }

      #region properties ------------------------------------------------------
      public override string IconName
      {
         get
         {
            return "ImageMarker";
         }
      }

      public override string Text
      {
         get
         {
            return this.Data.Name;
         }
      }
      #endregion
   }
}
