using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TwinCAT.Measurement.ControlBaseModels;

namespace TwinCAT.SupportInfoReport.Definition
{
    /// <summary>
    /// Provides the generell used data for reporting.
    /// </summary>
    public class ReportData: ModelBase
    { 
        /// <summary>
        /// Protagonist in routeList parameter.
        /// </summary>
        private List<RemoteSystemItem> _routeList = new List<RemoteSystemItem>();
        /// <summary>
        /// Protagonist in the internList parameter.
        /// </summary>
        private List<AttachedFile> _internList = new List<AttachedFile>();
        /// <summary>
        /// Protagonist in AttachmentList parameter.
        /// </summary>
        private List<AttachedFile> _attachmentList = new List<AttachedFile>();
        /// <summary>
        /// Protagonist in behaviour parameter.
        /// </summary>
        private string _behaviour;
        /// <summary>
        /// Raised when Behaviour changed.
        /// </summary>
        internal event EventHandler<ValueEventArgs<string>> BehaviourChanged;
        /// <summary>
        /// Raised when the routeList changed.
        /// Called in "AddRoute"-method.
        /// </summary>
        internal event EventHandler<ValueEventArgs<string>> RouteListChanged;
        /// <summary>
        /// Raised when the intern list changed.
        /// </summary>
        public event EventHandler InternListChanged;
        /// <summary>
        /// Raised when an attachment was added or removed. 
        /// </summary>
        public event EventHandler AttachmentListChanged;

        /// <summary>
        /// Access to Behaviour.
        /// </summary>
        public string Behaviour
        {
            get
            {
                return _behaviour;
            }
            set
            {
                // Uses ordinal string comparison. Assigning the current value raises no event, and
                // null to null is treated as no change.
                if (_behaviour != value)
                {
                    _behaviour = value;
                    OnBehaviourChanged();
                }
            }
        }
        /// <summary>
        /// Solely ReadOnlyCollection to get all data in routeList.
        /// </summary>
        public ReadOnlyCollection<RemoteSystemItem> RouteList
        {
            get
            {
                // Each call builds a new read-only wrapper around the live list. Callers see later
                // additions but cannot add or remove through it.
                return new ReadOnlyCollection<RemoteSystemItem>(_routeList);
            }
        }
        /// <summary>
        /// Solely ReadOnlyCollection to get all data in _internList.
        /// </summary>
        public ReadOnlyCollection<AttachedFile> InternList
        {
            get
            {
                return new ReadOnlyCollection<AttachedFile>(_internList);
            }
        }
        /// <summary>
        /// Solely ReadOnlyCollection to get all data in _AttachmentList.
        /// </summary>
        public ReadOnlyCollection<AttachedFile> AttachmentList
        {
            get
            {
                return new ReadOnlyCollection<AttachedFile>(_attachmentList);
            }
        }


        /// <summary>
        /// Called if behaviour has been changed and passes the Value.
        /// </summary>
        protected internal virtual void OnBehaviourChanged()
        {
            // If nobody has subscribed, the event is null, so it is only invoked when handlers
            // exist.
            if (!(BehaviourChanged == null))
            {
                // Passes the current Behaviour, not the previous value. Handlers therefore receive
                // the value that was just set.
                BehaviourChanged(this, new ValueEventArgs<string>(this.Behaviour));
            }

        }

        /// <summary>
        /// Called if the routeList has been changed and passes the calling method.
        /// </summary>
        protected internal virtual void OnRouteListChanged(string method)
        {
            if (!(RouteListChanged == null))
            {
                // Handlers receive a label for the change, such as "Add Route", rather than the
                // changed item.
                RouteListChanged(this, new ValueEventArgs<string>(method));
            }
        }

        /// <summary>
        /// Called if the InternList has been changed.
        /// </summary>
        protected internal virtual void OnInternListChanged()
        {
            if (!(InternListChanged == null))
            {
                InternListChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Called if the AttachmentList has been changed.
        /// </summary>
        protected internal virtual void OnAttachmentListChanged()
        {
            if (!(AttachmentListChanged == null))
            {
                AttachmentListChanged(this, EventArgs.Empty);
            }
            // The AttachmentList property is also reported as changed. Consumers of that property
            // then re-read it and get a new wrapper with the current contents.
            RaisePropertyChanged("AttachmentList");
        }


        /// <summary>
        /// Adds routes to the routeList.
        /// </summary>
        /// <param name="name">Given name of the remote system</param>
        /// <param name="AmsNetId">NetID of the remote system</param>
        /// <param name="isGreen">Flag is TRUE if the system is reachable</param>
        public void AddRoute(string name, string AmsNetId, bool isGreen)
        {
            // Duplicates are not checked. Adding the same name and NetId twice gives two entries.
            _routeList.Add(new RemoteSystemItem(name, AmsNetId, isGreen));
            OnRouteListChanged("Add Route");
        }

        /// <summary>
        /// Adds a new intern reportPath to the internList.
        /// </summary>
        public void AddInternList(AttachedFile newAF)
        {
            _internList.Add(newAF);
             OnInternListChanged();
        }

        /// <summary>
        /// Clears the _internList
        /// </summary>
        public void ClearInternList()
        {
            // The event is raised even when the list was already empty.
            _internList.Clear();
            OnInternListChanged();
        }


        /// <summary>
        /// Adds an attachment to the attachment list.
        /// </summary>
        /// <param name="newAtt">New AttachedFile is added to the attachment list</param>
        public void AddAttItem(AttachedFile newAtt)
        {
            // Null and duplicate entries are added as given.
            _attachmentList.Add(newAtt);
            OnAttachmentListChanged();
        }

        /// <summary>
        /// Removes an attachment from the attachment list.
        /// </summary>
        /// <param name="index">Select the addressed attachment which shall be deleted.</param>
        public void RemoveAttItem(int index)
        {
            // An index outside the list throws ArgumentOutOfRangeException before any notification
            // is raised, so listeners only hear about successful removals.
            _attachmentList.RemoveAt(index);
            OnAttachmentListChanged();
        }
    }
}
