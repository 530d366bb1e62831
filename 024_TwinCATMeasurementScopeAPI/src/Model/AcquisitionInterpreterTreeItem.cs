/*
 * Wraps an AcquisitionInterpreter as a tree item that only this assembly can create; it adds
 * nothing to its base.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
  using TwinCAT.Measurement.ControlBaseModels.CheckTree;
  using TwinCAT.Measurement.ProjectBase;

  public class AcquisitionInterpreterTreeItem : MemberTreeElementItem
  {
    internal AcquisitionInterpreterTreeItem(AcquisitionInterpreter acquisitionInterpreter)
      : base(acquisitionInterpreter)
    { }
  }
}
