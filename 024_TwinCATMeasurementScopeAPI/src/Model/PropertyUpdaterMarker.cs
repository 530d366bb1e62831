/*
 * Pushes marker readings into a set of registered PropertyUpdater objects, using a marker that
 * stays hidden and detached from the axis. Callers register and unregister updaters with
 * AddUpdater and RemoveUpdater. While an updater is registered, the marker follows that updater's
 * ReferenceAcquisitionInterpreter and the interpreter's acquisition. Whenever one of them changes,
 * RefreshValues looks up the acquisition in ValueDict and hands the stored value to UpdateValue.
 * New readings arriving through AddValue go straight to every updater whose ClientChannel matches
 * the acquisition's ScopeClientChannel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Measurement.Scope.API.Model
{
    public class PropertyUpdaterMarker : TimeMarker
    {
        /// <summary>
        /// Registered updaters, with no duplicates and no nulls; each entry has its event handlers
        /// attached exactly once by AddUpdater.
        /// </summary>
        private List<PropertyUpdater> connectedPropertyUpdater;
        /// <summary>
        /// The marker sits at position 100, is hidden from every hierarchy view and is invisible;
        /// it is not attached to the axis, so its position is relative rather than a time.
        /// </summary>
        public PropertyUpdaterMarker()
            : base()
        {
            ((IEnvironmentSettings)this).VSHierarchySettings = HierarchyVisibility.HiddenInAll;
            Position = 100;
            AttachToAxis = false;
            connectedPropertyUpdater = new List<PropertyUpdater>();
            Visible = false;
        }

        /// <summary>
        /// Registered updaters are not carried over, so a copy starts with no updaters connected.
        /// </summary>
        public PropertyUpdaterMarker(PropertyUpdaterMarker propertyUpdaterMarker) : base(propertyUpdaterMarker)
        {
            ((IEnvironmentSettings)this).VSHierarchySettings = HierarchyVisibility.HiddenInAll;
            Position = 100;
            connectedPropertyUpdater = new List<PropertyUpdater>();
            Visible = false;
        }

        /// <summary>
        /// Raised before the interpreter is swapped, while the old one is still current, so the
        /// handler on the old interpreter is detached here; otherwise acquisition changes on the
        /// old interpreter would keep refreshing this updater.
        /// </summary>
        private void PropertyUpdater_ReferenceAcquisitionInterpreterChanging(object sender, EventArgs e)
        {
            PropertyUpdater propertyUpdater = sender as PropertyUpdater;
            if (null != propertyUpdater)
            {
                if (null != propertyUpdater.ReferenceAcquisitionInterpreter)
                {
                    propertyUpdater.ReferenceAcquisitionInterpreter.AcquisitionChanged -= ReferenceAcquisitionInterpreter_AcquisitionChanged;
                }
                RefreshValues(propertyUpdater);
            }
        }

        /// <summary>
        /// Counterpart of the Changing handler: attaches to the new interpreter and refreshes right
        /// away, but only when the new interpreter is non-null.
        /// </summary>
        private void PropertyUpdater_ReferenceAcquisitionInterpreterChanged(object sender, EventArgs e)
        {
            PropertyUpdater propertyUpdater = sender as PropertyUpdater;
            if (null != propertyUpdater)
            {
                if (null != propertyUpdater.ReferenceAcquisitionInterpreter)
                {
                    propertyUpdater.ReferenceAcquisitionInterpreter.AcquisitionChanged += ReferenceAcquisitionInterpreter_AcquisitionChanged;
                    RefreshValues(propertyUpdater);
                }
            }
        }

        /// <summary>
        /// The sender is an interpreter, and several updaters may share it, so every updater whose
        /// interpreter is that sender gets refreshed.
        /// </summary>
        private void ReferenceAcquisitionInterpreter_AcquisitionChanged(object sender, EventArgs e)
        {
            foreach (PropertyUpdater propertyUpdater in connectedPropertyUpdater.Where(x => x.ReferenceAcquisitionInterpreter == sender))
            {
                RefreshValues(propertyUpdater);
            }
        }

        /// <summary>
        /// A null or already-registered updater is ignored, so repeated calls never subscribe
        /// twice. A new updater receives the current value at once.
        /// </summary>
        internal void AddUpdater(PropertyUpdater propertyUpdater)
        {
            if (null != propertyUpdater && !connectedPropertyUpdater.Contains(propertyUpdater))
            {
                connectedPropertyUpdater.Add(propertyUpdater);
                propertyUpdater.ReferenceAcquisitionInterpreterChanged += PropertyUpdater_ReferenceAcquisitionInterpreterChanged;
                propertyUpdater.ReferenceAcquisitionInterpreterChanging += PropertyUpdater_ReferenceAcquisitionInterpreterChanging;
                if (null != propertyUpdater.ReferenceAcquisitionInterpreter)
                {
                    propertyUpdater.ReferenceAcquisitionInterpreter.AcquisitionChanged += ReferenceAcquisitionInterpreter_AcquisitionChanged;
                }
                RefreshValues(propertyUpdater);
            }
        }

        /// <summary>
        /// Detaches the handlers in reverse order of AddUpdater. The final RefreshValues still
        /// hands the removed updater its current value one last time.
        /// </summary>
        internal void RemoveUpdater(PropertyUpdater propertyUpdater)
        {
            if (connectedPropertyUpdater.Contains(propertyUpdater))
            {
                connectedPropertyUpdater.Remove(propertyUpdater);
                if (null != propertyUpdater.ReferenceAcquisitionInterpreter)
                {
                    propertyUpdater.ReferenceAcquisitionInterpreter.AcquisitionChanged -= ReferenceAcquisitionInterpreter_AcquisitionChanged;
                }
                propertyUpdater.ReferenceAcquisitionInterpreterChanged -= PropertyUpdater_ReferenceAcquisitionInterpreterChanged;
                propertyUpdater.ReferenceAcquisitionInterpreterChanging -= PropertyUpdater_ReferenceAcquisitionInterpreterChanging;
                RefreshValues(propertyUpdater);
            }
        }

        internal bool IsAnyPropertyUpdaterConnected()
        {
            return connectedPropertyUpdater.Count != 0;
        }

        internal void RefreshValues()
        {
            foreach (PropertyUpdater propertyUpdater in connectedPropertyUpdater)
            {
                RefreshValues(propertyUpdater);
            }
        }

        /// <summary>
        /// Looks up the value stored in ValueDict under the updater's current acquisition. If the
        /// interpreter, the acquisition or the dictionary entry is missing, the updater keeps its
        /// previous value.
        /// </summary>
        internal void RefreshValues(PropertyUpdater propertyUpdater)
        {
            if (null != propertyUpdater.ReferenceAcquisitionInterpreter && null != propertyUpdater.ReferenceAcquisitionInterpreter.Acquisition)
            {
                if (ValueDict.ContainsKey(propertyUpdater.ReferenceAcquisitionInterpreter.Acquisition))
                {
                    propertyUpdater.UpdateValue(ValueDict[propertyUpdater.ReferenceAcquisitionInterpreter.Acquisition]);
                }
            }
        }

        /// <summary>
        /// The base class handles the value first; after that it is forwarded live. Matching here
        /// goes by client channel, not by the interpreter's acquisition as in RefreshValues.
        /// </summary>
        internal override void AddValue(Acquisition acquisition, object value)
        {
            base.AddValue(acquisition, value);
            foreach (PropertyUpdater propertyUpdater in connectedPropertyUpdater)
            {
                // A null value or null acquisition forwards nothing to any updater.
                if (null != value && null != acquisition && propertyUpdater.ClientChannel == acquisition.ScopeClientChannel)
                {
                    propertyUpdater.UpdateValue(value);
                }
            }
        }

        /// <summary>
        /// Overrides what TimeMarker.OnClientMarkerChanged would set, keeping the client marker at
        /// relative position 100 regardless of AttachToAxis.
        /// </summary>
        protected internal override void OnClientMarkerChanged()
        {
            base.OnClientMarkerChanged();

            if (null != ClientMarker)
            {
                ClientMarker.IsAbsolutePosition = false;
                ClientMarker.Position = 100;
                ClientMarker.RelativeOnExistingDW = true;
            }
        }
    }
}
