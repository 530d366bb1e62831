/*
 * Presents a ChartLayer in a tree, with the acquisition interpreters of the layer's
 * RefDataCollector sub-members as its children. Collectors are attached when the layer becomes the
 * referenced member or is reported as added. They are detached when removed or before the
 * reference changes. Each attachment subscribes to the collector's content events, so interpreters
 * added or removed there are mirrored. The item is visible only while at least one collector is
 * attached, and interpreter children are shown only when there are two or more.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
  using System;
  using System.Collections.ObjectModel;
  using System.Collections.Specialized;
  using System.Linq;
  using TwinCAT.Measurement.ControlBaseModels.MarkerTable;
  using TwinCAT.Measurement.ProjectBase;

  public class ChartLayerTreeItem : ColoredPointMemberTreeElementItem
  {
    /// <summary>
    /// Collectors currently attached; it also records which event subscriptions exist, so a
    /// collector is never subscribed twice.
    /// </summary>
    private ObservableCollection<RefDataCollector> connectedRefDataCollectors = new ObservableCollection<RefDataCollector>();

    public ChartLayerTreeItem(ChartLayer chartLayer)
      : base(chartLayer)
    {
      this.UpdateIsSelectable();
      this.CanShowColoredDot = true;
      this.Bmp = "LC_Layer";
    }

    protected override void OnCanExpandChanged()
    {
      base.OnCanExpandChanged();
      this.UpdateIsSelectable();
    }

    protected override void refreshVisibility()
    {
      base.refreshVisibility();
      // Replaces whatever the base decided: with no attached collector the layer is hidden.
      this.Visibility = (this.connectedRefDataCollectors.Count > 0);
    }

    public override void UpdateIsSelectable()
    {
      this.IsSelectable = !this.CanExpand;
      base.UpdateIsSelectable();
      foreach (var item in this.Children.OfType<AcquisitionInterpreterTreeItem>()) { item.IsSelectable = !this.IsSelectable; }
    }

    protected override void Children_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      base.Children_CollectionChanged(sender, e);
      var newVisibility = this.Children.OfType<AcquisitionInterpreterTreeItem>().Count() > 1;
      foreach (var item in this.Children.OfType<AcquisitionInterpreterTreeItem>()) { item.Visibility = newVisibility; }
      // With zero or one interpreter the children are hidden and the layer itself becomes
      // selectable.
      this.IsSelectable = !newVisibility;
    }

    protected override void Container_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
    {
      base.Container_MemberContentChanged(sender, e);
      if (e.Added != null)
      {
        foreach (var collector in e.Added.OfType<RefDataCollector>())
          this.addedRefDataCollector(collector);
      }

      if (e.Removed != null)
      {
        foreach (var collector in e.Removed.OfType<RefDataCollector>())
          this.removedRefDataCollector(collector);
      }
    }

    void Collector_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
    {
      if (e.Added != null)
      { foreach (var interpreter in e.Added.OfType<AcquisitionInterpreter>()) { this.addedInterpreter(interpreter); } }

      if (e.Removed != null)
      { foreach (var interpreter in e.Removed.OfType<AcquisitionInterpreter>()) { this.removedInterpreter(interpreter); } }
    }

    protected override void OnBeforeReferencedMemberChanged()
    {
      // Collectors are found through the current ReferencedMember and detached, which also drops
      // their interpreter children.
      base.OnBeforeReferencedMemberChanged();
      var layer = this.ReferencedMember as ChartLayer;
      if (layer != null)
      {
        foreach (var collector in layer.GetSubMember<RefDataCollector>())
          this.removedRefDataCollector(collector);
      }
    }

    protected override void OnReferencedMemberChanged()
    {
      base.OnReferencedMemberChanged();
      var layer = this.ReferencedMember as ChartLayer;
      if (layer != null)
      {
        foreach (var collector in layer.GetSubMember<RefDataCollector>())
          this.addedRefDataCollector(collector);
      }
    }

    private void addedRefDataCollector(RefDataCollector addedCollector)
    {
      // Guards against attaching the same collector twice, for example when it is found at a
      // reference change and then also reported as added.
      if (!this.connectedRefDataCollectors.Contains(addedCollector))
      {
        this.connectedRefDataCollectors.Add(addedCollector);
        addedCollector.MemberContentChanged += this.Collector_MemberContentChanged;
        foreach (var interpreter in addedCollector.GetSubMember<AcquisitionInterpreter>())
          this.addedInterpreter(interpreter);

        // Called after the list changes, since visibility depends on its count.
        this.refreshVisibility();
      }
    }

    private void removedRefDataCollector(RefDataCollector removedCollector)
    {
      if (this.connectedRefDataCollectors.Contains(removedCollector))
      {
        this.connectedRefDataCollectors.Remove(removedCollector);
        removedCollector.MemberContentChanged -= this.Collector_MemberContentChanged;
        // Interpreter children that belong to the removed collector leave the tree with it.
        foreach (var interpreter in removedCollector.GetSubMember<AcquisitionInterpreter>())
          this.removedInterpreter(interpreter);

        this.refreshVisibility();
      }
    }

    private void addedInterpreter(AcquisitionInterpreter acquisitionInterpreter)
    {
      if (!this.Children.OfType<AcquisitionInterpreterTreeItem>().Any(x => x.ReferencedMember == acquisitionInterpreter))
      {
        this.InsertMember(new AcquisitionInterpreterTreeItem(acquisitionInterpreter));
      }
    }

    private void removedInterpreter(AcquisitionInterpreter acquisitionInterpreter)
    {
      // Removes only the first match; addedInterpreter keeps at most one item per interpreter.
      var toDeleteItem = this.Children.OfType<AcquisitionInterpreterTreeItem>().FirstOrDefault(x => x.ReferencedMember == acquisitionInterpreter);
      if (toDeleteItem != null)
        this.Children.Remove(toDeleteItem);
    }
  }
}
