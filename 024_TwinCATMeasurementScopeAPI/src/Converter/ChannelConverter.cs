using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Measurement.Scope.API.Converter
{
    /// <summary>
    /// A type converter for acquisition in- and outputs.
    /// </summary>
    public class ChannelConverter : TypeConverter
    {

        /// <summary>
        /// Gets a value indicating whether this object supports a standard set of values that can be picked from a list.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext" /> that provides a format context.</param>
        /// <returns>
        /// true if <see cref="M:System.ComponentModel.TypeConverter.GetStandardValues(System.ComponentModel.ITypeDescriptorContext)" /> should be called to find a common set of values the object supports; otherwise, false.</returns>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Gets a value indicating whether the collection of standard values returned from <see cref="M:System.ComponentModel.TypeConverter.GetStandardValues(System.ComponentModel.ITypeDescriptorContext)" /> is an exclusive list of possible values, using the <see cref="M:System.ComponentModel.TypeConverter.ConvertFrom(System.Object)" /> or <see cref="M:System.ComponentModel.TypeConverter.ConvertFrom(System.ComponentModel.ITypeDescriptorContext,System.Globalization.CultureInfo,System.Object)" /> methods.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext" /> that provides a format context.</param>
        /// <returns>
        /// true if the <see cref="T:System.ComponentModel.TypeConverter.StandardValuesCollection" /> returned from <see cref="M:System.ComponentModel.TypeConverter.GetStandardValues(System.ComponentModel.ITypeDescriptorContext)" /> is an exhaustive list of possible values; false if other values are possible.</returns>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// The context instance is either a measurement member itself or a node properties wrapper,
        /// or an array of these when several objects are selected, in which case the first is used;
        /// any other instance type throws an invalid cast, and a null context throws here.
        /// </summary>
        private MeasurementMemberBase GetMember(ITypeDescriptorContext context)
        {
            object instance = context.Instance;
            if (instance is object[] && ((object[])instance).Length > 0)
            {
                instance = ((object[])instance)[0];
            }
            if (instance is MeasurementMemberBase)
            {
                return instance as MeasurementMemberBase;
            }
            else return ((IBaseNodeProperties)instance).Node.Element;
        }
        /// <summary>
        /// Gets a collection of standard values for a data type.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext" /> that provides a format context.</param>
        /// <returns>
        /// A <see cref="T:System.ComponentModel.TypeConverter.StandardValuesCollection" />  that holds a standard set of valid values, or null if the data type does not support a standard set of values.</returns>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            var Current = GetMember(context);
            // Starts with a single null entry so the list offers an empty choice; ConvertTo shows
            // it as an empty string and ConvertFrom maps an empty string back to null.
            var ValueList = new AcquisitionInterpreter[] { null }.ToList();
            // The project is looked up by the namespace of the edited member, so only signals from
            // that same project are listed.
            var Project = ProjectTable.Instance[Current.Namespace];
            //all aquisitionDatastream
            foreach (var Signal in Project.SubMember.OfType<Model.DataPool>().SelectMany(x => x.SubMember.OfType<Model.AcquisitionInterpreter>().Where(y => y.Acquisition != null && y.Acquisition.Enabled)))
            {
                ValueList.Add(Signal);
            }

            //aquisitionDatastream allready used
            foreach (var Signal in Project.SubMember.OfType<Model.Chart>().Where(x=> !(x is ArrayBarChart)).SelectMany(x => x.SubMember.OfType<AxisGroup>()).SelectMany(x => x.SubMember.OfType<Channel>().Where(y => y.Enabled)).SelectMany(x => x.SubMember.OfType<AcquisitionInterpreter>().Where(y => y.Acquisition != null)))
            {
                ValueList.Add(Signal);
            }          

            return new StandardValuesCollection(ValueList.ToArray());
        }

        /// <summary>
        /// Converts the given value object to the specified type, using the specified context and culture information.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext" /> that provides a format context.</param>
        /// <param name="culture">A <see cref="T:System.Globalization.CultureInfo" />. If null is passed, the current culture is assumed.</param>
        /// <param name="value">The <see cref="T:System.Object" /> to convert.</param>
        /// <param name="destinationType">The <see cref="T:System.Type" /> to convert the <paramref name="value" /> parameter to.</param>
        /// <returns>
        /// An <see cref="T:System.Object" /> that represents the converted value.</returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {


            if (value == null)
            {
                return string.Empty;
            }
            else if (value is Model.AcquisitionInterpreter && context!=null)
            {
                var Member = GetMember(context);

                var Project = ProjectTable.Instance[Member.Namespace];

                // A data pool interpreter is shown by its bare name, which ConvertFrom reads back
                // by name lookup in the data pools.
                if(Project.SubMember.OfType<Model.DataPool>().SelectMany(x => x.SubMember.OfType<Model.AcquisitionInterpreter>()).Contains(value as Model.AcquisitionInterpreter))
                {
                    return (value as Model.AcquisitionInterpreter).Name;
                }

                // Only enabled channels are searched, so an interpreter on a disabled channel
                // falls through to its own ToString text.
                var Channel = Project.SubMember.OfType<Model.Chart>().SelectMany(x => x.SubMember.OfType<AxisGroup>())
                    .SelectMany(x => x.SubMember.OfType<Channel>().Where(y=>y.Enabled))
                    .FirstOrDefault(x => x.SubMember.Contains(value as Model.AcquisitionInterpreter));

                if (Channel != null)
                {
                    // The text is built as usage, colon, space, channel name, for example "X:
                    // Speed"; ConvertFrom relies on this exact shape.
                    return string.Format("{0}: {1}",(value as Model.AcquisitionInterpreter).Usage, Channel.Name); 
                }
                else
                {
                    return value.ToString();
                }
            }
            else
            {
                return(value).ToString();
            }
        }



        /// <summary>
        /// Converts the given value to the type of this converter.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext" /> that provides a format context.</param>
        /// <param name="culture">The <see cref="T:System.Globalization.CultureInfo" /> to use as the current culture.</param>
        /// <param name="value">The <see cref="T:System.Object" /> to convert.</param>
        /// <returns>
        /// An <see cref="T:System.Object" /> that represents the converted value.</returns>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string && context!=null)
            {
                var member = GetMember(context);
                
                var Project = ProjectTable.Instance[member.Namespace];
                string StringValue = value.ToString();
                // Drops the three leading characters of the "X: " or "Y: " prefix, so "Y: Speed"
                // gives "Speed"; strings of three characters or fewer give an empty name.
                string ChannelName = (StringValue.Length > 3) ? StringValue.Remove(0, 3) : string.Empty;

                if (StringValue.StartsWith("X: ") || StringValue.StartsWith("Y: "))
                {
                    // Keeps only the first character, the usage letter, which must be a DataUsage
                    // member name or Enum.Parse throws.
                    string UsageValue = StringValue.Remove(1);
                    var Usage = (DataUsage)Enum.Parse(typeof(DataUsage), UsageValue);
                    // Unlike ConvertTo, this search includes disabled channels; if no channel has
                    // the name, Channel is null and the next line throws, and First throws when
                    // the channel has no interpreter of that usage.
                    var Channel = Project.SubMember.OfType<Model.Chart>().SelectMany(x => x.SubMember.OfType<AxisGroup>()).SelectMany(x => x.SubMember.OfType<Channel>())
                        .FirstOrDefault(x => x.Name == ChannelName);
                    return Channel.SubMember.OfType<AcquisitionInterpreter>().First(x => x.Usage == Usage);
                }

                // An empty string stands for the null entry at the top of the list.
                if (string.IsNullOrEmpty(StringValue)) { return null; }
                
                // Matched by name alone, so with duplicate names the first data pool interpreter
                // wins; an unknown name returns null.
                return Project.SubMember.OfType<Model.DataPool>().SelectMany(x => x.SubMember.OfType<Model.AcquisitionInterpreter>()).FirstOrDefault(x => x.Name == StringValue);
            }
            
            // Non-string values and calls without a context always yield null rather than reaching
            // the base converter.
            return null;
        }

        /// <summary>
        /// Gets a value indicating whether this converter can convert an object to the specified type.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext" /> that provides a format context.</param>
        /// <param name="destinationType">A <see cref="T:System.Type" /> that represents the type you want to convert to.</param>
        /// <returns>
        /// true if this converter can perform the conversion; otherwise, false.</returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            return destinationType == typeof(string);
        }

        /// <summary>
        /// Returns whether this converter can convert an object of the given type to the type of this converter, using the specified context.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext" /> that provides a format context.</param>
        /// <param name="sourceType">A <see cref="T:System.Type" /> that represents the type you want to convert from.</param>
        /// <returns>
        /// true if this converter can perform the conversion; otherwise, false.</returns>
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string);
        }
    }
}
