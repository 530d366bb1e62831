/*
 * Presents a Chart in a tree, turning its axis groups into DataAxisGroupTreeItem children and its
 * chart layers into ChartLayerTreeItem children; other sub-members are ignored. Children are built
 * when the chart becomes the referenced member and when sub-members are added. On removal the
 * matching items have their member reference cleared and are dropped. The chart item is not
 * selectable.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
  using System.Linq;
  using TwinCAT.Measurement.ControlBaseModels.CheckTree;
  using TwinCAT.Measurement.ProjectBase;

  public class DataChartTreeItem : MemberTreeElementItem
  {
    public DataChartTreeItem(Chart chart)
      : base(chart)
    {
      this.Bmp = TimeChartTreeItem.GetChartBmpName(chart);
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
      var chart = this.ReferencedMember as Chart;
      if (chart != null)
      {
        foreach (var subMember in chart.GetSubMember())
          this.addedSubMember(subMember);
      }
    }

    /// <summary>
    /// Axis groups are checked first; a member of neither kind adds nothing.
    /// </summary>
    private void addedSubMember(MeasurementMemberBase member)
    {
      var axisGroup = member as AxisGroup;
      if (axisGroup != null)
      {
        this.InsertMember(new DataAxisGroupTreeItem(axisGroup));
      }
      else
      {
        var chartLayer = member as ChartLayer;
        if (chartLayer != null)
          this.InsertMember(new ChartLayerTreeItem(chartLayer));
      }
    }

    protected override void Container_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
    {
      base.Container_MemberContentChanged(sender, e);

      if (e.Added != null)
      {
        foreach (var subMember in e.Added)
          this.addedSubMember(subMember);
      }

      if (e.Removed != null)
      {
        foreach (var member in e.Removed)
        {
          var axisGroup = member as AxisGroup;
          // The foreach is the only body of this if, so the else below pairs with the axis group
          // test and handles chart layers; ToList snapshots the matches because Children is
          // changed inside the loop.
          if (axisGroup !=null)
          foreach (var removedAxisGroupItem in this.Children.OfType<DataAxisGroupTreeItem>().Where(x => x.ReferencedMember == axisGroup).ToList())
          {
            removedAxisGroupItem.ReferencedMember = null;
            this.Children.Remove(removedAxisGroupItem);
          }
          else
          {
            var chartLayer = member as ChartLayer;
            if (chartLayer != null)
              foreach (var removedLayerItem in this.Children.OfType<ChartLayerTreeItem>().Where(x => x.ReferencedMember == chartLayer).ToList())
              {
                removedLayerItem.ReferencedMember = null;
                this.Children.Remove(removedLayerItem);
              }
          }
        }
      }
    }
  } 
}
