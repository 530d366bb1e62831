/*
 * Shows a trigger release as a tree item labelled with its name, release count and release time,
 * and sorted by release count.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
  using TwinCAT.Measurement.ControlBaseModels.CheckTree;
  using TwinCAT.Measurement.ProjectBase;
  using TwinCAT.Scope2.Tools;

  public class ReleaseInfoTreeItem : MemberTreeElementItem
  {
    internal ReleaseInfoTreeItem(TriggerReleaseInfo releaseInfo)
      : base(releaseInfo)
    {
      this.Bmp = "LC_TriggerReleaseInfo";

      var releaseInfoMember = this.ReferencedMember as TriggerReleaseInfo;
      // Example: a name of Trig with a count of 3 shows as Trig_3, followed by the formatted
      // release time in brackets.
      if (releaseInfoMember != null)
        this.DisplayName = string.Format("{0}_{1} [{2}]", releaseInfoMember.Name,releaseInfoMember.ReleaseCount, TimeNDateConversions.DateToDMYHMSF(releaseInfoMember.ReleaseTime));
      else
        this.DisplayName = this.ToString();

      // Read from the argument, so releaseInfo must not be null, even though the label above copes
      // with a non-matching ReferencedMember.
      this.SortPriority = releaseInfo.ReleaseCount;
    }

    /// <summary>
    /// ToString
    /// </summary>
    public override string ToString()
    {
        var releaseInfoMember = this.ReferencedMember as TriggerReleaseInfo;
        if (releaseInfoMember != null)
            return string.Format("{0}_{1}", releaseInfoMember.Name, releaseInfoMember.ReleaseCount);

        return base.ToString();
    }
  }
}
