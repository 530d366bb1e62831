/*
 * Presents a Channel in a tree and mirrors its acquisition interpreters as child items. The
 * constructor fills the children from the channel, Channel_MemberContentChanged adds interpreters
 * added to it later, and addAcquisitionInterpreter skips duplicates. The channel's Enabled flag
 * drives IsEnabled through UpdateIsEnable, and that state is passed on to the interpreter
 * children. Interpreter children are shown only when there are two or more, and the channel is
 * selectable only while they stay hidden.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
  using System;
  using System.Collections.Specialized;
  using System.Linq;
  using TwinCAT.Measurement.ControlBaseModels.MarkerTable;
  using TwinCAT.Measurement.ProjectBase;

  public class ChannelTreeItem : ColoredPointMemberTreeElementItem
  {
    internal ChannelTreeItem(Channel channel)
      : base(channel)
    {
      // Reads the constructor argument directly, so a null channel just yields no children.
      if (channel != null)
      {
        foreach (var interpreter in channel.GetSubMember<AcquisitionInterpreter>())
          this.addAcquisitionInterpreter(interpreter);
      }

      this.CanShowColoredDot = true;
      this.Bmp = "LC_Channel";
      this.UpdateIsSelectable();
    }

    protected override void OnCanExpandChanged()
    {
      base.OnCanExpandChanged();
      this.UpdateIsSelectable();
    }

    protected override void OnIsEnabledChanged()
    {
      base.OnIsEnabledChanged();
      foreach (var item in this.Children.OfType<AcquisitionInterpreterTreeItem>()) { item.IsEnabled = this.IsEnabled; }

    }

    public override void UpdateIsEnable()
    {
      var myChannel = this.ReferencedMember as Channel;
      if (myChannel != null)
        this.IsEnabled = myChannel.Enabled;

      base.UpdateIsEnable();
    }

    public override void UpdateIsSelectable()
    {
      this.IsSelectable = !this.CanExpand;
      base.UpdateIsSelectable();
      // Interpreter children get the opposite selectability, so after this loop the channel and
      // its interpreters are never selectable at the same time.
      foreach (var item in this.Children.OfType<AcquisitionInterpreterTreeItem>()) { item.IsSelectable = !this.IsSelectable; }
    }

    protected override void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      base.Children_CollectionChanged(sender, e);
      // Example: one interpreter gives false, so it is hidden and the channel is selectable; two
      // give true, so both are shown and the channel is not selectable.
      var newVisibility = this.Children.OfType<AcquisitionInterpreterTreeItem>().Count() > 1;
      foreach (var item in this.Children.OfType<AcquisitionInterpreterTreeItem>())
      {
        item.Visibility = newVisibility;
        item.IsEnabled = this.IsEnabled;
      }

      this.IsSelectable = !newVisibility;
    }

    protected override void OnBeforeReferencedMemberChanged()
    {
      var channel = this.ReferencedMember as Channel;
      if (channel != null)
      {
        // Detaches from the current channel so its events stop reaching this item once another
        // member is referenced.
        channel.EnabledChanged -= this.Channel_EnabledChanged;
        channel.MemberContentChanged -= this.Channel_MemberContentChanged;
      }

      base.OnBeforeReferencedMemberChanged();
    }

    protected override void OnReferencedMemberChanged()
    {
      var channel = this.ReferencedMember as Channel;
      if (channel != null)
      {
        channel.EnabledChanged += this.Channel_EnabledChanged;
        channel.MemberContentChanged += this.Channel_MemberContentChanged;
      }

      // Brings IsEnabled in line with the newly referenced channel right after subscribing.
      this.UpdateIsEnable();
      base.OnReferencedMemberChanged();
    }

    void Channel_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
    {
      if (e.Added != null)
      {
        foreach (var interpreter in e.Added.OfType<AcquisitionInterpreter>())
          this.addAcquisitionInterpreter(interpreter);
      }
    }

    void Channel_EnabledChanged(object sender, EventArgs e)
    {
      this.UpdateIsEnable();
    }

    private void addAcquisitionInterpreter(AcquisitionInterpreter acquisitionInterpreter)
    {
      // Matches by referenced member, so an interpreter that is already listed is not inserted
      // twice.
      if (!this.Children.OfType<AcquisitionInterpreterTreeItem>().Any(x => x.ReferencedMember == acquisitionInterpreter))
      {
        this.InsertMember(new AcquisitionInterpreterTreeItem(acquisitionInterpreter));
      }
    }
  }
}
