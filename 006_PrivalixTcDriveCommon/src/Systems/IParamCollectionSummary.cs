/*
 * An evaluatable collection of parameter blocks, filled from XML text or initialized from a
 * summary parameter definition.
 */
using System.Collections.Generic;

namespace Privalix.TcDriveCommon.Systems
{
    public interface IParamCollectionSummary : IEvaluatable
    {
        IList<IParameterBlock> Collection { get; }

        void ReadFromXml(string xml);

        void InitParamCollection(CollectionSummaryParameterDefinition paramDef);
    }
}
