/*
 * Contract exposing one read-write boolean, ChartVisible, for implementers to store.
 */
using TwinCAT.Scope2.Communications;


namespace TwinCAT.Analytics.DataScout
{
    public interface IChartVisibility
    {
        bool ChartVisible
        {
            get;
            set;
        }
    }
}
