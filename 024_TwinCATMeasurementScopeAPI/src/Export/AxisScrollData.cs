/*
 * Presents an axis group as a wizard list entry, shown by the group's name, with an icon picked
 * from the kinds of axes it holds.
 */
using System.Linq;

namespace TwinCAT.Measurement.Scope.API.Export
{
   using System;
   using TwinCAT.Measurement.Scope.API.Model;
   using WizardBaseNS = TwinCAT.Measurement.WizardBase;

   public class AxisScrollData : WizardBaseNS.ScrollData<AxisGroup>
   {
      public AxisScrollData(AxisGroup data) : base(data)
      {
      }

      #region properties ------------------------------------------------------
      public override string IconName
      {
         get
         {
            // The first index or time axis found decides the icon, and axes of other kinds are
            // passed over, so their order matters only among those two kinds.
            foreach (Axis axis in base.Data.SubMember.OfType<Axis>())
            {
               if (axis is IndexAxis)
               {
                  return "ArrayAxisPicture";
               }
               else if (axis is TimeAxis)
               {
                  return "Y_AxisPicture";
               }
            }

            if (base.Data.SubMember.OfType<Axis>().Count() == 0)
            {
               return "DigitalAxisPicture";
            }

            return "XY_AxisPicture";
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
