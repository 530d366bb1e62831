using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.API.Converter
{
    /// <summary>
    /// Provides a custom rule for editing the Propertygrid entry
    /// </summary>
    public class DoubleArrayCollectionEditor : CollectionEditor
    {
        /// <summary>
        /// Constructs the converter with needed informations
        /// </summary>
        /// <param name="t">givene type for the editor</param>
        public DoubleArrayCollectionEditor(System.Type t) : base(t)
        {
        }

        /// <summary>
        /// Retrieves the display text for the given list item.
        /// </summary>
        /// <param name="value">current value</param>
        /// <returns>display text </returns>
        protected override string GetDisplayText(object value)
        {
            return Properties.Resource.DoubleArrayCollectionEditor_GetDisplayText_Point_ + base.GetDisplayText(value);
        }
        /// <summary>
        /// Edits the entry and updates the reference shape
        /// </summary>
        /// <param name="context">context information</param>
        /// <param name="provider">service provider for providing the context</param>
        /// <param name="value">current value</param>
        /// <returns>current value</returns>
        public override object EditValue(ITypeDescriptorContext context, System.IServiceProvider provider, object value)
        {
            // The base editor returns once the dialog closes. Referenced updaters of angular
            // shapes are then refreshed so they follow the edited points.
            var result = base.EditValue(context, provider, value);
            foreach (var item in context.GetMember().OfType<AngularShape>())
            {
                item.updateReferencedUpdaters(true);
            }
            return result;
        }
    }
}
