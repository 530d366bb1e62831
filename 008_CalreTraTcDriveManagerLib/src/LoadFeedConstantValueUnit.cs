/*
 * Holds a load's feed constant and its unit, with defaults chosen by move style. Rotary starts at
 * 360 with the first of three angle-style units; any other style starts at 60 mm with mm or m. In
 * a property grid, the value and unit appear as two editable properties. The nested converter
 * limits the unit to the edited instance's own list.
 */
namespace CalreTra.TcDriveManagerLib
{
    using System.Collections.Generic;
    using System.ComponentModel;

    public class LoadFeedConstantValueUnit
    {
        public LoadFeedConstantValueUnit(Privalix.TcDriveCommon.Unit.MoveStyle moveStyle)
        {
            this.MoveStyle = moveStyle;
            if (moveStyle == Privalix.TcDriveCommon.Unit.MoveStyle.Rotary)
            {
                string tmpUnit = "°";
                this.FeedConstantUnits = new List<string>(new string[] { tmpUnit, "Degree", "s"});
                // The default unit is the list's first entry, so the converter always offers it as
                // a valid choice.
                this.FeedConstantUnit = tmpUnit;
                this.FeedConstant = 360;
            }
            else
            {
                this.FeedConstantUnits = new List<string>(new string[] { "mm", "m" });
                this.FeedConstantUnit = "mm";
                this.FeedConstant = 60;
            }
        }
        [Browsable(false)]
        public Privalix.TcDriveCommon.Unit.MoveStyle MoveStyle { get; private set; }

        [DisplayName("Feed constant")]
        [NotifyParentProperty(true)]
        public double FeedConstant { get; set; }

        [DisplayName("Feed constant unit")]
        [TypeConverter(typeof(ApplicationUnitConverter))]
        [NotifyParentProperty(true)]
        public string FeedConstantUnit { get; set; }

        [Browsable(false)]
        public List<string> FeedConstantUnits { get; private set; }

        /// <summary>
        /// For the rotary default this gives "360 °", and for the other default "60 mm".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} {1}", this.FeedConstant, this.FeedConstantUnit);
        }

        private class ApplicationUnitConverter : StringConverter
        {

            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
            {
                // Exclusive means the unit must be picked from the list and cannot be typed
                // freely.
                return true;
            }
            public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                // Only a LoadFeedConstantValueUnit being edited supplies a unit list; for any
                // other object, null is returned and no list is offered.
                if (context.Instance is LoadFeedConstantValueUnit applicationUnit)
                {
                    return new TypeConverter.StandardValuesCollection(applicationUnit.FeedConstantUnits);
                }
                return null;
            }
        }
    }

}
