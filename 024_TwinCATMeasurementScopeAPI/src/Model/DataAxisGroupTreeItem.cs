/*
 * Presents an AxisGroup in a tree with one ChannelTreeItem per channel it holds. Channels are
 * inserted when the group becomes the referenced member and when they are added later. Items of
 * removed channels have their ReferencedMember cleared before they leave Children. The group item
 * itself is not selectable.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
  using System.Linq;
  using TwinCAT.Measurement.ControlBaseModels.CheckTree;
  using TwinCAT.Measurement.ProjectBase;

  public class DataAxisGroupTreeItem : MemberTreeElementItem
  {
    public DataAxisGroupTreeItem(AxisGroup axisGroup)
      : base(axisGroup)
    {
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

    protected override void OnReferencedMemberChanged()
    {
      base.OnReferencedMemberChanged();
      var axisGroup = this.ReferencedMember as AxisGroup;
      if (axisGroup != null)
      {
        foreach (var channel in axisGroup.GetSubMember<Channel>())
        {
          this.InsertMember(new ChannelTreeItem(channel));
        }
      }
    }

    protected override void Container_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
    {
      base.Container_MemberContentChanged(sender, e);
      if (e.Added != null)
      {
        foreach (var channel in e.Added.OfType<Channel>())
        {
          this.InsertMember(new ChannelTreeItem(channel));
        }
      }

      if (e.Removed != null)
      {
        foreach (var channel in e.Removed.OfType<Channel>())
        {
          // ToList takes a snapshot so Children can be changed inside the loop, and every item for
          // that channel is removed, not just the first.
          foreach (var removedChannelItem in this.Children.OfType<ChannelTreeItem>().Where(x => x.ReferencedMember == channel).ToList())
          {
            removedChannelItem.ReferencedMember = null;
            this.Children.Remove(removedChannelItem); 
          }
        }
      }
    }
  }
}
