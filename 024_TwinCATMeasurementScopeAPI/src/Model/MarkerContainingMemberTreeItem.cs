/*
 * Base for tree items whose member holds MarkerContainer sub-members, listing the markers of those
 * containers as child items. A container is attached when the member becomes referenced or the
 * container is reported as added: this subscribes to its content events and inserts its current
 * markers. Detaching unsubscribes and removes those marker items. OnlyTimeMarker filters the list:
 * while true only TimeMarker items appear, and toggling it either prunes other markers or rescans
 * every container. PropertyUpdaterMarker instances are never listed.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
  using System.Linq;
  using TwinCAT.Measurement.ControlBaseModels.CheckTree;
  using TwinCAT.Measurement.ControlBaseModels.MarkerTable;
  using TwinCAT.Measurement.ProjectBase;

  public abstract class MarkerContainingMemberTreeItem : MemberTreeElementItem
  {
    /// <summary>
    /// Starts true, so a new item lists only time markers until a subclass or caller clears it.
    /// </summary>
    private bool _OnlyTimeMarker = true;

    public MarkerContainingMemberTreeItem(MeasurementMemberContainerBase member)
      : base(member)
    {
    }

    public override bool IsVisibilityChildAddicted
    {
      get
      {
        return true;
      }
    }

    public bool OnlyTimeMarker
    {
      get { return _OnlyTimeMarker; }
      set
      {
        // Only a real change raises the notification and rebuilds the children.
        if (this._OnlyTimeMarker != value)
        {
          this._OnlyTimeMarker = value;
          this.OnOnlyTimeMarkerChanged();
        }
      }
    }

    protected virtual void OnOnlyTimeMarkerChanged()
    {
      this.RaisePropertyChanged("OnlyTimeMarker");

      if (this.OnlyTimeMarker == true)
      {
        // Non-time marker items are unlinked and dropped; time marker items stay.
        foreach (var removedMarkerItem in this.Children.OfType<MarkerTreeItem>().Where(x =>
            !(x.ReferencedMember is TimeMarker)).ToList())
        {
          removedMarkerItem.ReferencedMember = null;
          this.Children.Remove(removedMarkerItem);
        }
      }
      else
      {
        var myContainer = this.ReferencedMember as MeasurementMemberContainerBase;
        if (myContainer != null)
        {
          // Rescans every container; _AddMarker skips markers that are already listed, so existing
          // time markers are not duplicated.
          foreach (var container in myContainer.GetSubMember<MarkerContainer>())
          {
            this.updateMarkerFromContainer(container);
          }
        }
      }
    }

    protected override void OnBeforeReferencedMemberChanged()
    {
      base.OnBeforeReferencedMemberChanged();

      // Containers are found through the current ReferencedMember and detached, which removes
      // their marker items.
      var myContainer = this.ReferencedMember as MeasurementMemberContainerBase;
      if (myContainer != null)
      {
        foreach (var container in myContainer.GetSubMember<MarkerContainer>())
        {
          this.removedMarkerContainer(container);
        }
      }
    }

    protected override void OnReferencedMemberChanged()
    {
      base.OnReferencedMemberChanged();
      var myContainer = this.ReferencedMember as MeasurementMemberContainerBase;
      if (myContainer != null)
      {
        foreach (var container in myContainer.GetSubMember<MarkerContainer>())
        {
          this.addedMarkerContainer(container);
        }
      }
    }

    void MarkerContainer_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
    {
      if (e.Added != null)
      {
        // New markers go through _AddMarker, so the OnlyTimeMarker filter and the duplicate check
        // apply.
        foreach (var marker in e.Added.OfType<Marker>())
          this._AddMarker(marker);
      }

      if (e.Removed != null)
      {
        foreach (var marker in e.Removed.OfType<Marker>())
        {
          // A snapshot is taken so Children can be changed inside the loop.
          foreach (var removedMarkerItem in this.Children.OfType<MarkerTreeItem>().Where(x => x.ReferencedMember == marker).ToList())
          {
            removedMarkerItem.ReferencedMember = null;
            this.Children.Remove(removedMarkerItem);
          }
        }
      }
    }

    protected override void Container_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
    {
      base.Container_MemberContentChanged(sender, e);
      if (e.Added != null)
      {
        foreach (var newMarkerContainer in e.Added.OfType<MarkerContainer>())
        {
          this.addedMarkerContainer(newMarkerContainer);
        }
      }

      if (e.Removed != null)
      {
        foreach (var newMarkerContainer in e.Removed.OfType<MarkerContainer>())
        {
          this.removedMarkerContainer(newMarkerContainer);
        }
      }
    }

    /// <summary>
    /// Virtual so subclasses can change how a container's markers become children; both the
    /// OnlyTimeMarker rescan and addedMarkerContainer go through it.
    /// </summary>
    protected virtual void updateMarkerFromContainer(MarkerContainer markerContainer)
    {
      foreach (var marker in markerContainer.GetSubMember<Marker>())
        this._AddMarker(marker);
    }

    protected virtual void addedMarkerContainer(MarkerContainer markerContainer)
    {
      markerContainer.MemberContentChanged += this.MarkerContainer_MemberContentChanged;
      updateMarkerFromContainer(markerContainer);
    }

    protected virtual void removedMarkerContainer(MarkerContainer markerContainer)
    {
      // The subscription is dropped and marker items already inserted from this container leave
      // the tree.
      markerContainer.MemberContentChanged -= this.MarkerContainer_MemberContentChanged;
      foreach (var marker in markerContainer.GetSubMember<Marker>())
      {
        foreach (var removedMarkerItem in this.Children.OfType<MarkerTreeItem>().Where(x => x.ReferencedMember == marker).ToList())
        {
          removedMarkerItem.ReferencedMember = null;
          this.Children.Remove(removedMarkerItem);
        }
      }
    }

    void _AddMarker(Marker marker)
    {
      // Checks run in this order: already listed, PropertyUpdaterMarker, then a non-time marker
      // while OnlyTimeMarker is true; any match returns without inserting. Example: with
      // OnlyTimeMarker true, a TimeMarker not yet listed is inserted and any other Marker is
      // skipped.
      if (this.Children.OfType<MarkerTreeItem>().Any(x => x.ReferencedMember == marker))
        return;
      if (marker is PropertyUpdaterMarker)
        return;
      if (!(marker is TimeMarker))
      {
        if (this.OnlyTimeMarker)
          return;
      }

      this.InsertMember(new MarkerTreeItem(marker));
    }
  }
}
