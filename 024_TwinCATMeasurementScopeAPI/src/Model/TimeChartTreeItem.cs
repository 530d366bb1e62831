/*
 * Tree node for a chart, with one TimeAxisGroupTreeItem child per AxisGroup of that chart. The
 * children are built once when the referenced chart is set. After that they are added and removed
 * as the container reports AxisGroup changes. The node's icon name depends on the chart's runtime
 * type, and the node itself cannot be selected.
 */
using System.Linq;
using TwinCAT.Measurement.ControlBaseModels.CheckTree;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.Scope.API.Properties;

namespace TwinCAT.Measurement.Scope.API.Model
{
    public class TimeChartTreeItem : MarkerContainingMemberTreeItem
    {
        /// <summary>
        /// The icon is fixed from the chart passed in at construction. OnlyTimeMarker is false, so
        /// markers other than time markers are not excluded.
        /// </summary>
        public TimeChartTreeItem(Chart chart)
            : base(chart)
        {
            Bmp = GetChartBmpName(chart);
            IsSelectable = false;
            OnlyTimeMarker = false;
        }

        /// <summary>
        /// The type tests run in order and the first match wins, so a chart matching several of
        /// these types gets the earliest name. A chart matching none, including null, gets an empty
        /// string.
        /// </summary>
        internal static string GetChartBmpName(Chart chart)
        {
            if (chart is YTChart)
            {
                return "LC_YTChart";
            }
            if (chart is XYChart)
            {
                return "LC_XYChart";
            }
            if (chart is XYZChart)
            {
                return "LC_XYZChart";
            }
            if (chart is ArrayBarChart)
            {
                return "LC_ArrayBarChart";
            }
            if (chart is BarChart)
            {
                return "LC_BarChart";
            }
            if (chart is DigitalChart)
            {
                return "LC_DigitalChart";
            }
            return "";
        }

        protected override void OnReferencedMemberChanged()
        {
            base.OnReferencedMemberChanged();

            Chart chart = ReferencedMember as Chart;
            if (null != chart)
            {
                // Builds one child per AxisGroup present at the moment the chart is referenced;
                // later additions arrive through Container_MemberContentChanged.
                foreach (AxisGroup member in chart.GetSubMember<AxisGroup>())
                {
                    InsertMember(new TimeAxisGroupTreeItem(member));
                }
            }
        }

        protected override void Container_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            base.Container_MemberContentChanged(sender, e);
            if (null != e.Added)
            {
                foreach (AxisGroup member in e.Added.OfType<AxisGroup>())
                {
                    InsertMember(new TimeAxisGroupTreeItem(member));
                }
            }
            if (null != e.Removed)
            {
                foreach (var item in e.Removed.OfType<AxisGroup>())
                {
                    // This query is deferred and reads Children, so it is copied with ToList below
                    // before Children is modified; iterating it directly while removing would
                    // fail.
                    var removedListItems = from x in Children.OfType<TimeAxisGroupTreeItem>()
                                           where x.ReferencedMember == item
                                           select x;

                    foreach (TimeAxisGroupTreeItem removedListItem in removedListItems.ToList())
                    {
                        // The item's reference is cleared before it leaves the tree, so the item
                        // is detached from its axis group.
                        removedListItem.ReferencedMember = null;
                        Children.Remove(removedListItem);
                    }
                }
            }
        }

        public override bool IsVisibilityChildAddicted
        {
            get
            {
                // Always true for this node type.
                return true;
            }
        }
    }
}
