/*
 * Extends a trigger-group tree item with an integer offset that, when it changes, notifies both
 * property-change listeners and subscribers of a dedicated event.
 */
using System;
using TwinCAT.Measurement.Scope.API.Model;


namespace TwinCAT.Measurement.Scope.Control.LayerControl
{
    public class TriggerGroupOffsetTreeItem : TriggerGroupTreeItem
    {
        private int _TriggerGroupOffset;
        public TriggerGroupOffsetTreeItem( TwinCAT.Measurement.Scope.API.Model.TriggerGroup triggerGroup, bool isSelectable ) : base( triggerGroup, isSelectable )
        {

        }


        public int TriggerGroupOffset { get => _TriggerGroupOffset; 
                set 
            {
                // Assigning the current value is ignored, so setting the same offset twice raises
                // no notifications.
                if (_TriggerGroupOffset != value)
                {
                    _TriggerGroupOffset = value;
                    this.OnTriggerGroupOffsetChanged();
                }
            }
        }

        public event EventHandler TriggerGroupOffsetChanged;

        private void OnTriggerGroupOffsetChanged()
        {
            // RaisePropertyChanged runs before TriggerGroupOffsetChanged, so property-change
            // handlers see the new offset first.
            this.RaisePropertyChanged("TriggerGroupOffset");
            this.TriggerGroupOffsetChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
