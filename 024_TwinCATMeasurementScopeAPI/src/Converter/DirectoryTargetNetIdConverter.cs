using System.Collections.Generic;
using System.ComponentModel;
using TwinCAT.Ads;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.API.Converter
{
    /// <summary>
    /// Provides TargetNetId conversion to string and vice versa
    /// </summary>
    public class DirectoryTargetNetIdConverter : TargetNetIdConverter
    {
        /// <summary>
        /// Gets the scope of all available targetnetids according to established connections of acqusitions in the project-specific directory
        /// </summary>
        /// <param name="context">context information</param>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            var resultCollection = new List<AmsNetId>();
            // Local-server acquisitions contribute both LocalHost and Local. Duplicates are
            // skipped, and the order follows first appearance.
            foreach (Acquisition acquisition in context.GetAcquisitions())
            {
                if (acquisition.UseLocalServer)
                {
                    if (!resultCollection.Contains(AmsNetId.LocalHost))
                    {
                        resultCollection.Add(AmsNetId.LocalHost);
                    }
                    if (!resultCollection.Contains(AmsNetId.Local))
                    {
                        resultCollection.Add(AmsNetId.Local);
                    }
                }
                else
                {
                    if (!resultCollection.Contains(acquisition.AmsNetId))
                    {
                        resultCollection.Add(acquisition.AmsNetId);
                    }
                }
            }
            return new StandardValuesCollection(resultCollection.ToArray());
        }

        /// <summary>
        /// This converter turns off the LocalHost default that the base converter can apply.
        /// </summary>
        protected override bool UseLocalHostAsDefault => false;
    }
}
