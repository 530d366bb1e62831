/*
 * Defines compare-operator converters that differ only in which operators they offer. The
 * threshold converter lists four operators, the lower area limit offers only the two bigger forms,
 * and the upper area limit offers only the two smaller forms. Each constructor fills the inherited
 * value dictionary with operator-to-label pairs taken from resources.
 */
using System;

namespace TwinCAT.Measurement.Scope.API.Converter
{
    public class ThresholdCompareOperatorConverter : CompareOperatorConverter
    {
        public ThresholdCompareOperatorConverter()
        {
            // The threshold converter offers smaller, smaller-or-equal, bigger-or-equal and
            // bigger, so a threshold can be checked from either side.
            ValueDictionary.Add(CompareOperators.Smaller, Properties.Resource.ThresholdCompareOperatorConverter_ThresholdCompareOperatorConverter_Smaller);
            ValueDictionary.Add(CompareOperators.SmallerOrEqual, Properties.Resource.ThresholdCompareOperatorConverter_ThresholdCompareOperatorConverter_Smaller_or_Equal);
            ValueDictionary.Add(CompareOperators.BiggerOrEqual, Properties.Resource.ThresholdCompareOperatorConverter_ThresholdCompareOperatorConverter_Bigger_or_Equal);
            ValueDictionary.Add(CompareOperators.Bigger, Properties.Resource.ThresholdCompareOperatorConverter_ThresholdCompareOperatorConverter_Bigger);
        }

    }

    public class AreaLowerLimitCompareOperatorConverter : CompareOperatorConverter
    {
        public AreaLowerLimitCompareOperatorConverter()
        {
            // The lower area limit offers only the bigger operators, with the same resource labels
            // as the threshold converter.
            ValueDictionary.Add(CompareOperators.BiggerOrEqual, Properties.Resource.ThresholdCompareOperatorConverter_ThresholdCompareOperatorConverter_Bigger_or_Equal);
            ValueDictionary.Add(CompareOperators.Bigger, Properties.Resource.ThresholdCompareOperatorConverter_ThresholdCompareOperatorConverter_Bigger);
        }
    }

    public class AreaUpperLimitCompareOperatorConverter : CompareOperatorConverter
    {
        public AreaUpperLimitCompareOperatorConverter()
        {
            // The upper area limit offers only the smaller operators, again reusing the threshold
            // resource labels.
            ValueDictionary.Add(CompareOperators.Smaller, Properties.Resource.ThresholdCompareOperatorConverter_ThresholdCompareOperatorConverter_Smaller);
            ValueDictionary.Add(CompareOperators.SmallerOrEqual, Properties.Resource.ThresholdCompareOperatorConverter_ThresholdCompareOperatorConverter_Smaller_or_Equal);
        }
    }
}
