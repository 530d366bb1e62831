namespace TwinCAT.Measurement.Scope.API.Converter
{
    using System;
    using System.ComponentModel.Design;
    using TwinCAT.Measurement.Scope.API.Model.Reporting;

    /// <summary>
    /// Edits the reports that a trigger group starts, one report name, data key and chart each.
    /// </summary>
    public class ReportingTripletEditor : CollectionEditor
    {
        public ReportingTripletEditor(Type type)
            : base(type)
        {
        }

        protected override Type CreateCollectionItemType()
        {
            return typeof(ReportingConfigTriplet);
        }
    }
}
