/*
 * Shows a PropertyUpdater as an expandable property-grid entry. The collapsed text is the name of
 * its reference acquisition interpreter. Expanding it yields the updater's
 * ReusedAcquisitionOrInterpreter row. It also yields the Offset, ScaleFactor and ResultingUnit
 * rows of the referenced interpreter, but only when the updater contains that interpreter. Each
 * row is wrapped in a ProjectBaseDesignPropertyDescriptorBase bound to the object that owns the
 * property. Attributes are refreshed on both objects before their descriptors are read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.API.Converter
{
    public class ExpandablePropertyUpdaterConverter : ExpandableObjectConverter
    {
        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destType)
        {
            if (destType == typeof(string))
            {
                // The collapsed text is the reference interpreter's name, or empty when none is
                // set. Non-updater values and other target types use the base conversion.
                var triggerVal = value as PropertyUpdater;
                if (triggerVal != null)
                {
                    if (triggerVal.ReferenceAcquisitionInterpreter != default)
                    {
                        return triggerVal.ReferenceAcquisitionInterpreter.Name;
                    }
                    return string.Empty;
                }
            }
            return base.ConvertTo(context, culture, value, destType);
        }

        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            var results = new List<PropertyDescriptor>();
            if (value is PropertyUpdater propUpdater)
            {
                // Attributes are refreshed before descriptors are read, so the expanded rows
                // reflect the updater's current state.
                propUpdater.UpdatePropertyAttributes();
                results.AddRange(UpdaterProperties(context, propUpdater, attributes));
                results.AddRange(InterpreterProperties(propUpdater, context, attributes));
            }
            return new PropertyDescriptorCollection(results.ToArray());
        }

        private IEnumerable<PropertyDescriptor> UpdaterProperties(ITypeDescriptorContext context, PropertyUpdater propUpdater, Attribute[] attributes)
        {
            var pdc = base.GetProperties(context, propUpdater, attributes);
            foreach (PropertyDescriptor propertyDescriptor in pdc)
            {
                // Of the updater's own properties, only ReusedAcquisitionOrInterpreter is shown.
                if (propertyDescriptor.Name == nameof(PropertyUpdater.ReusedAcquisitionOrInterpreter))
                {
                    yield return new ProjectBaseDesignPropertyDescriptorBase(propertyDescriptor, propUpdater);
                }
            }
        }
        private IEnumerable<PropertyDescriptor> InterpreterProperties(PropertyUpdater propUpdater, ITypeDescriptorContext context, Attribute[] attributes)
        {
            PropertyDescriptorCollection pdcInterpreter = default;
            // Interpreter rows appear only when a reference interpreter is set and the updater
            // contains it; otherwise pdcInterpreter stays default and nothing is yielded.
            if (propUpdater.ReferenceAcquisitionInterpreter != default && propUpdater.Contains(propUpdater.ReferenceAcquisitionInterpreter, false))
            {
                propUpdater.ReferenceAcquisitionInterpreter.UpdatePropertyAttributes();
                pdcInterpreter = base.GetProperties(context, propUpdater.ReferenceAcquisitionInterpreter, attributes);
            }
            if (pdcInterpreter != default)
            {
                foreach (PropertyDescriptor propertyDescriptor in pdcInterpreter)
                {
                    // Only these three properties are exposed, each bound to the interpreter
                    // rather than to the updater.
                    if (propertyDescriptor.Name == nameof(AcquisitionInterpreter.Offset) ||
                            propertyDescriptor.Name == nameof(AcquisitionInterpreter.ScaleFactor) ||
                            propertyDescriptor.Name == nameof(AcquisitionInterpreter.ResultingUnit))
                    {
                        yield return new ProjectBaseDesignPropertyDescriptorBase(propertyDescriptor, propUpdater.ReferenceAcquisitionInterpreter);
                    }
                }
            }
        }
    }


}
