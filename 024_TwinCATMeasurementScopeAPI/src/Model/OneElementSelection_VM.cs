/*
 * A single-choice combo-box selection whose choice is stored in a MarkerTable_SingleContainer held
 * as ReferencedMember. BoxItems mirrors the ComboBoxElement entries of the inherited RefElements
 * collection, following both a replacement of that collection and its add and remove changes.
 * Choosing an item writes it into the container. When items arrive or the referenced container
 * changes, the item matching the container's stored value is selected again. Choosing the
 * PositionPlaceholder entry stores the fixed PositionPlaceholderGuid in the container's
 * GuidUsedValue instead of a member reference.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Xml.Serialization;
    using TwinCAT.IoT.MQTT;

    public class OneElementSelection_VM : ElementSelectionVM
    {
        public OneElementSelection_VM()
        {
            this.BoxItems = new ObservableCollection<ComboBoxElement>();
        }

        private ComboBoxElement _SelectedMember;
        public ComboBoxElement SelectedMember
        {
            get { return this._SelectedMember; }
            set
            {
                if (this._SelectedMember != value)
                {
                    this._SelectedMember = value;
                    this.SelectedMemberChanged();
                }
            }
        }
        /// <summary>
        /// Requires ReferencedMember to be a MarkerTable_SingleContainer, because each branch casts
        /// it directly. The placeholder branch sets only the Guid and leaves UsedValue as it was;
        /// null clears UsedValue, which in turn sets the Guid to Guid.Empty.
        /// </summary>
        private void SelectedMemberChanged()
        {
            this.RaisePropertyChanged(nameof(this.SelectedMember));
            if (this.SelectedMember != null)
            {
                if (this.SelectedMember.Member is PositionPlaceholder)
                {
                    ((MarkerTable_SingleContainer)this.ReferencedMember).GuidUsedValue = PositionPlaceholderGuid;
                }
                else
                {
                    ((MarkerTable_SingleContainer)this.ReferencedMember).UsedValue = this.SelectedMember.Member;
                }
            }
            else
            {
                ((MarkerTable_SingleContainer)this.ReferencedMember).UsedValue = null;
            }
        }


        private ObservableCollection<ComboBoxElement> _BoxItems;
        public ObservableCollection<ComboBoxElement> BoxItems
        {
            get { return this._BoxItems; }
            set
            {
                if (this._BoxItems != value)
                {
                    // Detaches the handler from the outgoing collection so that it no longer
                    // drives the selection.
                    if (BoxItems != null)
                    {
                        BoxItems.CollectionChanged -= BoxItems_CollectionChanged;
                    }
                    this._BoxItems = value;
                    this.BoxItemsChanged();
                }
            }
        }
        /// <summary>
        /// The new collection must not be null, since the handler is attached to it
        /// unconditionally.
        /// </summary>
        internal void BoxItemsChanged()
        {
            this.RaisePropertyChanged(nameof(this.BoxItems));
            this.BoxItems.CollectionChanged += BoxItems_CollectionChanged;
        }

        /// <summary>
        /// Restores the selection as items arrive: a placeholder item is chosen when the container
        /// holds PositionPlaceholderGuid, and any other item when its Member equals UsedValue.
        /// Writing back the value the container already holds changes nothing in the container.
        /// </summary>
        private void BoxItems_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (ComboBoxElement comboBoxElement in e.NewItems)
                {
                    if (comboBoxElement.Member is PositionPlaceholder)
                    {
                        if(((MarkerTable_SingleContainer)this.ReferencedMember).GuidUsedValue == PositionPlaceholderGuid)
                        {
                            this.SelectedMember = comboBoxElement;
                        }
                    }
                    else if (comboBoxElement.Member == ((MarkerTable_SingleContainer)this.ReferencedMember).UsedValue)
                    {
                        this.SelectedMember = comboBoxElement;
                    }
                }
            }
        }

        /// <summary>
        /// Writes the backing field instead of SelectedMember, so syncing from a new container
        /// neither writes back into it nor creates undo entries; the notification is raised by
        /// hand. If no item matches, the selection becomes null.
        /// </summary>
        internal override void ReferencedMemberChanged()
        {
            base.ReferencedMemberChanged();
            var mt = this.ReferencedMember as MarkerTable_SingleContainer;
            if(mt != null)
            {
                if(mt.GuidUsedValue == PositionPlaceholderGuid)
                {
                    this._SelectedMember = this.BoxItems.FirstOrDefault(x => x.Member is PositionPlaceholder);
                }
                else
                {
                    this._SelectedMember = this.BoxItems.FirstOrDefault(x => x.Member == ((MarkerTable_SingleContainer)this.ReferencedMember).UsedValue);
                }
                this.RaisePropertyChanged(nameof(this.SelectedMember));
            }
        }







        /// <summary>
        /// Removes the outgoing collection's items from BoxItems before that collection is
        /// replaced; SelectedMember is not cleared here.
        /// </summary>
        protected override void BeforeRefElementsChanged()
        {
            base.BeforeRefElementsChanged();
            if(this.RefElements != null)
            {
                foreach(var remstm in this.RefElements.OfType<ComboBoxElement>())
                {
                    if(this.BoxItems.Contains(remstm))
                    {
                        this.BoxItems.Remove(remstm);
                    }
                }
            }
        }
        protected override void RefElementsChanged()
        {
            base.RefElementsChanged();
            if(this.RefElements != null)
            {
                foreach (var addstm in this.RefElements.OfType<ComboBoxElement>())
                {
                    this.BoxItems.Add(addstm);
                }
            }
        }



        protected override void RefElements_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            base.RefElements_CollectionChanged(sender, e);
            // Only Add and Remove are mirrored; other actions such as Replace or Reset leave
            // BoxItems unchanged.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Each add triggers BoxItems_CollectionChanged, which may select the new item.
                    foreach (ComboBoxElement addstm in e.NewItems.OfType<ComboBoxElement>())
                    {
                        this.BoxItems.Add(addstm);
                    }


                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (var remstm in e.OldItems.OfType<ComboBoxElement>())
                    {
                        if (this.BoxItems.Contains(remstm))
                        {
                            // Clearing the selection first writes UsedValue = null into the
                            // container, so removing the chosen item is recorded as an undoable
                            // change.
                            if(this.SelectedMember == remstm)
                            {
                                this.SelectedMember = null;                                
                            }
                            this.BoxItems.Remove(remstm);
                        }
                    }
                    break;
                default:
                    break;
            }
        }


        /// <summary>
        /// Returns NONE when nothing is selected, otherwise the selected element's own text.
        /// </summary>
        public override string ToString()
        {
            if (SelectedMember != null)
            {
                return SelectedMember.ToString();
            }
            return "NONE";
        }


        /// <summary>
        /// Sentinel stored in GuidUsedValue to mean the placeholder entry is chosen; it differs
        /// from Guid.Empty, which means no member.
        /// </summary>
        internal static Guid PositionPlaceholderGuid = new Guid("11111111-1111-1111-1111-111111111111");
    }
}
