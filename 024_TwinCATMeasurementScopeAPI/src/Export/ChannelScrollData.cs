/*
 * Shows a channel as a wizard list entry with a fixed channel icon, a background in the channel's
 * display colour, and the channel name as text.
 */
namespace TwinCAT.Measurement.Scope.API.Export
{
   using System.Drawing;
   using TwinCAT.Measurement.Scope.API.Model;
   using WizardBaseNS = TwinCAT.Measurement.WizardBase;

   public class ChannelScrollData : WizardBaseNS.ScrollData<Channel>
   {
      public ChannelScrollData(Channel data) : base(data)
      {
      }

      public override string IconName => "ChannelPicture";

      public override Color IconBackground => this.Data.DisplayColor;

      public override string Text => base.Data.Name;

   }
}
