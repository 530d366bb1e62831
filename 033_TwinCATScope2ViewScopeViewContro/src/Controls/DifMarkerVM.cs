/*
 * Presents a DifMarker to a view as an index into a shared marker list, together with its
 * formatted difference text. Setting SelMarker attaches the marker at that index to the DifMarker.
 * The DifMarker's MarkerChanged event is mapped back to an index, and DifValueChanged is forwarded
 * as a ValueString property notification. When the attached marker is removed from the list, the
 * selection falls back to the first marker.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using TwinCAT.Measurement.WizardBase;
using System.Collections.ObjectModel;
using System.ComponentModel.Design;
using System.Collections.Generic;
using TwinCAT.Scope2.View.ScopeViewControlLib;
using TwinCAT.Scope2.View.ScopeViewControlLib.Controls;
using TwinCAT.Measurement.ControlBaseModels;
namespace TwinCAT.Scope2.View.ScopeViewControlLib.Controls
{
    public class DifMarkerVM : ModelBase
    {
        private ObservableCollection<ScopeViewControlMarker> markers;
        private int selMarker;
        private bool show;
        private DifMarker difMarker;

        public DifMarkerVM(DifMarker difMarker, ObservableCollection<ScopeViewControlMarker> markers)
        {
            this.Markers = markers;
            this.Markers.CollectionChanged += new NotifyCollectionChangedEventHandler(Markers_CollectionChanged);
            this.DifMarker = difMarker;
            // The show field starts as false already, so no Show notification is raised here.
            this.Show = false;
        }

        private void Markers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (ScopeViewControlMarker item in e.OldItems)
                {
                    if (item == this.DifMarker.Marker)
                    {
                        // SelMarker only reacts to a change, so the stored index is cleared first
                        // to make the cursor move even when the index was already 0.
                        this.selMarker = -1;
                        this.SelMarker = 0;
                    }
                }
            }
        }

        public ObservableCollection<ScopeViewControlMarker> Markers
        {
            get { return this.markers; }
            set 
            {
                if (this.markers != value)
                {
                    markers = value;
                    RaisePropertyChanged("Markers");
                }
            }
        }

        public int SelMarker 
        {
            get { return this.selMarker; }
            set
            {
                if (this.selMarker != value)
                {
                    this.selMarker = value;
                    // An out-of-range index, such as -1 or one past the end, is still stored and
                    // announced but leaves the attached marker as it was. For example, removing
                    // the only marker makes index 0 out of range.
                    if (this.selMarker >= 0 && this.selMarker < this.Markers.Count)
                    {
                        // This raises DifMarker.MarkerChanged, whose handler sets SelMarker to the
                        // same index; the equality check above ends that round trip.
                        this.DifMarker.Marker =  this.Markers[this.selMarker];
                    }
                    RaisePropertyChanged("SelMarker");
                } 
            }
        }

        public bool Show
        {
            get { return show; }
            set 
            { 
                if (this.show != value)
                {
                    this.show = value;
                    RaisePropertyChanged("Show");
                } 
            }
        }

        public DifMarker DifMarker
        {
            get { return difMarker; }
            set
            {
                if (this.difMarker != value)
                {
                    // Handlers move from the old DifMarker to the new one, so only the current one
                    // drives the selection.
                    if (this.difMarker != null)
                    {
                        this.difMarker.MarkerChanged -= new EventHandler(DifMarker_MarkerChanged);
                        this.difMarker.DifValueChanged -= new EventHandler(DifMarker_DifValueChanged);
                    }
                    this.difMarker = value;
                    if (this.difMarker != null)
                    {
                        this.difMarker.DifValueChanged += new EventHandler(DifMarker_DifValueChanged);
                        this.difMarker.MarkerChanged += new EventHandler(DifMarker_MarkerChanged);
                        // Called directly to bring SelMarker and ValueString in line with the new
                        // DifMarker's current state.
                        DifMarker_MarkerChanged(null, EventArgs.Empty);
                        DifMarker_DifValueChanged(null, EventArgs.Empty);
                    }
                    RaisePropertyChanged("DifMarker");
                }
            }
        }

        public String ValueString
        {
            get
            {
                if (this.difMarker == null)
                {
                    return "";
                }
                else
                    return this.difMarker.DifValue;
            }
        }

        private void DifMarker_MarkerChanged(object sender, EventArgs e)
        {
            if (this.DifMarker.Marker != null)
            {
                // IndexOf gives -1 for a marker that is not in the list, and the selection then
                // stays unchanged.
                int index = this.Markers.IndexOf(this.DifMarker.Marker);
                if (index >= 0 && index < this.Markers.Count)
                {
                    this.SelMarker = index;
                }
            }
        }

        private void DifMarker_DifValueChanged(object sender, EventArgs e)
        {
            // ValueString has no backing field, so the view is told to read it again from
            // DifMarker.DifValue.
            base.RaisePropertyChanged("ValueString");
        }  


    }
}
