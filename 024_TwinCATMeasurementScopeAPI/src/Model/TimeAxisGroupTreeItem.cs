/*
 * Presents an AxisGroup as an unselectable marker tree item; clearing OnlyTimeMarker in the
 * constructor makes it list markers of every kind.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
  using TwinCAT.Measurement.ProjectBase;

  public class TimeAxisGroupTreeItem : MarkerContainingMemberTreeItem
  {
    internal TimeAxisGroupTreeItem(AxisGroup axisGroup)
      : base(axisGroup)
    {
      this.OnlyTimeMarker = false;
      this.Bmp = "LC_AxisGroup";
      this.IsSelectable = false;
    }

    public override bool IsVisibilityChildAddicted
    {
      get
      {
        return true;
      }
    }
  }
}
