/*
 * A source that yields a time trajectory in full or per section. It also reports its duration and
 * its smallest duration and time interval.
 */
namespace Privalix.TcDriveCommon.Systems
{
    public interface ISourceBlock
    {
        TimeTrajectory CalculateSource();
        TimeTrajectory CalculateSection(int idx = 0);
        double GetSmallestDuration();
        double GetSmallestTimeInterval();
        double GetDuration();
    }
}
