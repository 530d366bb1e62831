/*
 * Lists image information as an internal wizard entry named after its image marker; the entry
 * overrides no icon.
 */
namespace TwinCAT.Measurement.Scope.API.Export
{
   internal class ImageInfoScrollData : WizardBase.ScrollData<ImageInformation>
   {
      public ImageInfoScrollData(ImageInformation imageInformation) : base(imageInformation)
      {
      }

      #region properties ------------------------------------------------------
      public override string Text
      {
         get
         {
            return this.Data.ImageMarker.Name;
         }
      }
      #endregion
   }
}
