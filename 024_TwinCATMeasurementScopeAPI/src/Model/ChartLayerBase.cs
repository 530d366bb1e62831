/*
 * Abstract base for highlightable chart layers that lets callers request reordering: MoveUp and
 * MoveDown pass only a direction flag to MoveLayer subscribers, which do the actual move.
 */
using System;
using EnvDTE;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.ProjectBase.Interfaces;
using TwinCAT.Measurement.Scope.API.LayerControlModels;
using VSLangProj2;
using System.ComponentModel;
using System.Xml.Serialization;

namespace TwinCAT.Measurement.Scope.API.Model
{
    /// <summary>
    /// A Layer that contains <see cref="ChannelLayer"/>s 
    /// </summary>
    public abstract class ChartLayerBase : ScopeMemberContainerBase, IHighlightable
    {
        internal const int StartSortPrio = 100;

        /// <summary>
        /// Runtime-only link to a tool window model; XmlIgnore keeps it out of serialized projects
        /// and Browsable(false) hides it from property grids.
        /// </summary>
        [XmlIgnore]
        [Browsable(false)]
        public VSToolWindowModelBase LayerWindowModel = null;

        public abstract void Highlight();
        /// <summary>
        /// Constructor
        /// </summary>
        public ChartLayerBase()
        {
            this.VSHierarchySettings = HierarchyVisibility.Show;
            SortPriority = -1;
        }
        /// <summary>
        /// [Clone]Constructor
        /// </summary>
        public ChartLayerBase(ChartLayerBase chartLayerBase)
            : base(chartLayerBase)
        {
        }

        /// <summary>
        /// Internal, so only handlers in this assembly can react; with no subscriber, MoveUp and
        /// MoveDown do nothing.
        /// </summary>
        internal event EventHandler<MoveChartLayerArgs> MoveLayer;

        public void MoveUp()
        {
            MoveLayer?.Invoke(this, new MoveChartLayerArgs(true));
        }

        public void MoveDown()
        {
            MoveLayer?.Invoke(this, new MoveChartLayerArgs(false));
        }
    }

    /// <summary>
    /// Carries the move direction, true for up and false for down; the private setter fixes the
    /// flag at construction.
    /// </summary>
    internal class MoveChartLayerArgs : EventArgs
    {
        internal MoveChartLayerArgs(bool moveUp)
        {
            this.MoveUp = moveUp;
        }

        internal bool MoveUp
        {
            get;
            private set;
        }
    }
}
