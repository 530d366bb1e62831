/*
 * Three ordered size levels; Small is zero and the default value.
 */
namespace TwinCAT.Analytics.DataScout
{
    public enum TrackViewMode
    {
        Small, Medium, Large
    }
}
