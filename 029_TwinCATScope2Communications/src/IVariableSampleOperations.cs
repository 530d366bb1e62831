/*
 * Extends ISampleOperations<T> for samples whose size varies: GetSize measures one sample or a
 * whole list, and DefaultSize is kept as a settable uint.
 */
using System.Collections.Generic;

namespace TwinCAT.Scope2.Communications
{
    public interface IVariableSampleOperations<T> : ISampleOperations<T>
    {
        uint DefaultSize { get; set; }
        int GetSize(T sample);
        int GetSize(List<T> samples);
    }
}
