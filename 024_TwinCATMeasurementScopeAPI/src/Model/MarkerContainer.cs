/*
 * Holds a scope's markers and marker control styles as child members and keeps related marker
 * tables consistent with them. Every addition passes through _AddMember, which rejects other child
 * types, caps image markers while ImageAmount is non-negative, and allows only one
 * PropertyUpdaterMarker. OnSubMemberAdded then subscribes to each marker's _RemoveMarker event so
 * the marker can ask this container to drop it. On removal the handler is unsubscribed and table
 * rows that reference the marker are removed from each MarkerControlStyle child. The class also
 * supplies menu commands for new markers, the interaction kind for dropped elements, and
 * interpreter lookup across its markers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.ControlBaseModels.MarkerTable;
using TwinCAT.Measurement.Scope.API.Properties;

namespace TwinCAT.Measurement.Scope.API.Model
{

    /// <summary>
    /// Member, which may contain markers
    /// </summary>
    [DeletableFromUIHierarchyAttribute(false)]
    [InlineInParentVSProperties(true)]
    public class MarkerContainer : ScopeMemberContainerBase
    {
        /// <summary>
        /// Default Constructor
        /// </summary>
        public MarkerContainer()
            : base()
        {
            this.VSHierarchySettings = HierarchyVisibility.VisibleBrowsablePerformComplex;
            this.Name = Resource.MarkerContainer_MarkerContainer_Marker_Container;
            this.Suffix = ".svmc";
            // The container itself cannot be removed by the user, only the markers inside it.
            this.ItemIsRemoveable = false;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="mc"></param>
        public MarkerContainer(MarkerContainer mc)
            : base(mc)
        { }

        /// <summary>
        /// Internal usage only, do not use
        /// </summary>
        /// <param name="markerControlStyle"></param>
        internal MarkerContainer(MarkerControlStyle markerControlStyle)
            : this()
        {
            // Goes through AddMember, so the _AddMember checks apply; a MarkerControlStyle passes
            // the child-type check.
            this.AddMember(markerControlStyle);
        }

        /// <summary>
        /// A value of -1, or any negative value, means no limit on image markers; as an sbyte the
        /// largest usable limit is 127.
        /// </summary>
        private sbyte _ImageAmount = -1;

        /// <summary>
        ///  Set the maximum number of ImageMarkers in the scope. Defaults to -1. Set to -1 for infinity
        /// </summary>
        internal sbyte ImageAmount
        {
            get { return _ImageAmount; }
            set
            {
                // Only an actual change triggers pruning, so assigning the current value again
                // removes nothing.
                if (_ImageAmount != value)
                {
                    _ImageAmount = value;
                    CleanUpImages();
                }
            }
        }


        private void CleanUpImages()
        {
            // Prunes only when a limit is set and exceeded. Example: 5 image markers with a limit
            // of 2 gives a list of 5; RemoveRange(0, 2) takes the first two out of the list, so
            // the remaining 3 are removed and the first two image markers in sub-member order
            // survive.
            if (_ImageAmount >= 0 && this.subMember.OfType<ImageMarker>().Count() > _ImageAmount)
            {
                List<MeasurementMemberBase> res = this.subMember.Where<MeasurementMemberBase>(x => x is ImageMarker).ToList();
                res.RemoveRange(0, ImageAmount);
                RemoveMemberRange(res.ToArray());
            }
        }



        private void Marker__RemoveMarker(object sender, EventArgs e)
        {
            Marker m = sender as Marker;
            // Markers that are not children of this container are ignored, so another container's
            // marker raising the event is left alone.
            if (m != null && Contains(m, false))
            {
                RemoveMember(m);
            }
        }

        /// <summary>
        /// Modify the added member
        /// </summary>
        /// <param name="Added"></param>
        protected override void OnSubMemberAdded(MeasurementMemberBase Added)
        {
            base.OnSubMemberAdded(Added);

            Marker m = Added as Marker;

            if (m != null)
            {
                // Lets a marker remove itself by raising _RemoveMarker; the handler is detached in
                // OnSubMemberRemoved, so a removed marker no longer reaches this container.
                m._RemoveMarker += Marker__RemoveMarker;
            }
        }

        /// <summary>
        /// Modify the removed member
        /// </summary>
        /// <param name="Removed"></param>
        protected override void OnSubMemberRemoved(MeasurementMemberBase Removed)
        {
            base.OnSubMemberRemoved(Removed);
            Marker m = Removed as Marker;

            if (m != null)
            {
                m._RemoveMarker -= Marker__RemoveMarker;

                // Single-value table rows bound to the removed marker are always dropped, but pair
                // rows that compare two markers are dropped only when AutoMarkerDiffs is on;
                // otherwise they keep referencing the removed marker. RefreshRowOrder runs only
                // after pair rows have been removed.
                foreach (MarkerControlStyle s in this.SubMember.OfType<MarkerControlStyle>())
                {
                    MeasurementMemberBase[] tableToRemove = s.SubMember.OfType<MarkerTable_SingleContainer>().Where(x => x.UsedValue == m).ToArray();
                    s.RemoveMemberRange(tableToRemove);

                    if (s.AutoMarkerDiffs)
                    {
                        tableToRemove = s.SubMember.OfType<MarkerTable_PairContainer>().Where(x => x.Type == MarkerTable_ChooserType.Marker && (x.FirstElement == m || x.SecondElement == m)).ToArray();
                        s.RemoveMemberRange(tableToRemove);
                        s.RefreshRowOrder();
                    }
                }
            }
        }
        /// <summary>
        /// Creates the Windows forms Icon
        /// </summary>
        protected override void CreateIcon()
        {
            Icon = Resource.MarkerGroup;
        }

        /// <summary>
        /// Updates the property attributes
        /// </summary>
        public override void UpdatePropertyAttributes()
        {
            base.UpdatePropertyAttributes();

            // Hides inherited properties that have no use for a marker container in the property
            // grid, while keeping Name editable.
            this.SetBrowsable(
                false,
                "Comment");

            this.SetBrowsable(
                false,
                "FilePath");

            this.SetBrowsable(
                false,
                "ProjectState");

            this.SetBrowsable(
                false,
                "Title");

            this.SetBrowsable(
                false,
                "DisplayColor");

            this.SetBrowsable(
                true,
                "Name");
        }

        /// <summary>
        /// AddMemberMethod Override
        /// </summary>
        /// <param name="add"></param>
        protected override void _AddMember(MeasurementMemberBase add)
        {
            // The image cap is checked before the type check and uses >=, because adding one more
            // must not exceed the limit. Example: limit 2 with 2 image markers present throws, and
            // a limit of 0 rejects every image marker.
            if ((add is ImageMarker) && this.ImageAmount >= 0 && this.SubMember.OfType<ImageMarker>().Count() >= ImageAmount)
            {
                throw new WrongConfigurationException(Resource.MarkerContainer__AddMember_Max_Image_Amount_is_reached_);
            }

            // Only Marker and MarkerControlStyle instances, including their subclasses, are
            // accepted as children.
            if (!(add is Marker) && !(add is MarkerControlStyle))
            {
                throw new WrongChildTypeException(this, add);
            }

            PropertyUpdaterMarker newMarker = add as PropertyUpdaterMarker;

            // allow only one propertyupdatermarker
            if (newMarker != null)
            {
                // The new instance is excluded so that adding the same marker again does not
                // remove it; any other PropertyUpdaterMarker is removed before the base add.
                PropertyUpdaterMarker toDelete = subMember.OfType<PropertyUpdaterMarker>().Where(x => x != newMarker).FirstOrDefault();

                if (toDelete != null)
                {
                    RemoveMember(toDelete);
                }
            }

            base._AddMember(add);
        }

        /// <summary>
        /// Get commands
        /// </summary>
        /// <returns></returns>
        public override MenuCommand[] GetCommands()
        {
            // The horizontal Y marker is offered only for XY and YT charts, while the vertical X
            // marker below is offered for every chart type.
            ChartType chartType = InteractionHelper.GetChartType(this);

            List<MenuCommand> res = new List<MenuCommand>(base.GetCommands());

            if (chartType == ChartType.XY || chartType == ChartType.YT)
            {
                res.Add(new MenuCommand("NewYMarker", (object o) =>
                {
                    Marker mYer = new Marker
                    {
                        Orientation = CursorAlignment.Horizontal
                    };
                    this.AddMember(mYer);

                }));
            }

            res.Add(new MenuCommand("NewXMarker", (object o) =>
            {
                Marker mXer = new Marker
                {
                    Orientation = CursorAlignment.Vertical
                };

                this.AddMember(mXer);

            }));
            return res.ToArray();
        }

        /// <summary>
        /// Prepare the interaction
        /// </summary>
        /// <param name="Element"></param>
        /// <param name="KeyState"></param>
        /// <returns></returns>
        protected override InteractionType _PrepaireInteraction(object Element, uint KeyState)
        {
            if (Element is Marker)
            {
                Marker m = Element as Marker;

                // A marker from a different namespace, or any marker dropped while Ctrl is held,
                // is treated as a copy; otherwise the plain Marker interaction is used.
                if (m.Namespace != this.Namespace || (InteractionHelper.GetKeyBoardKeyState(KeyState) & KeyStates.CtrlButton) == KeyStates.CtrlButton)
                {
                    return InteractionType.MarkerCopy;
                }
                else
                {
                    return InteractionType.Marker;
                }
            }
            else
            {
                // Elements that are not markers get no interaction.
                return InteractionType.None;
            }
        }

        /// <summary>
        /// Gets all markers, wich aren't locked
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Marker> GetUnlockedUserUsableMarker()
        {
            // Builds on GetUserUsableMarker, so PropertyUpdaterMarker instances are excluded here
            // as well.
            return GetUserUsableMarker().Where(x => !x.Locked);
        }
        /// <summary>
        /// Gets all markers, which can be used by the user
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Marker> GetUserUsableMarker()
        {
            // The result is lazy, so it reflects the sub-members at the moment it is enumerated
            // rather than when the method is called.
            return subMember.OfType<Marker>().Where(x => !(x is PropertyUpdaterMarker));
        }

        /// <summary>
        /// Gets the interpreter when the guid is known
        /// </summary>
        /// <param name="guid"></param>
        /// <returns></returns>
        public override AcquisitionInterpreter GetInterpeter(Guid guid)
        {
            // Returns the interpreter from the first marker, in sub-member order, whose
            // FindInterpreter succeeds; if no marker knows the guid, the result is null.
            foreach (Marker m in GetSubMember<Marker>())
            {
                AcquisitionInterpreter interpreter;

                if (m.FindInterpreter(guid, out interpreter))
                {
                    return interpreter;
                }
            }

            return null;
        }
    }
}
