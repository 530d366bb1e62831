/*
 * Presents one probe unit of a drive channel for data binding. Init picks up the channel from the
 * drive tree, RefreshView finds the probe unit whose ID matches this view model's ID and raises
 * change notifications, and the bound properties read and write that unit's configuration, its mux
 * 0 signal, its edge flags and its value source. Each setter that changes the unit calls
 * OnSelectedChanged, which hands the unit to the drive logic and then refreshes the parent view,
 * or this one when there is no parent, so the bindings re-read the updated values. Until a unit is
 * found, getters return false, null or the enum default and setters do nothing.
 */
namespace CalreTra.TcDriveManagerUI.ViewModels
{
	using CalreTra.TcDriveManagerLib;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
	using System.Windows;
	
	
	
    public class CoEProbeUnitDetailViewModel : ProbeUnitDetailBaseViewModel
    {
        /// <summary>
        /// Probe unit from the channel's list with the same ID; null until RefreshView finds one,
        /// and every property checks it first.
        /// </summary>
        private ProbeUnitType model;
		/// <summary>
		/// Last value read or written for IsSelected; the getter overwrites it from the model on
		/// every read, so the setter compares against that.
		/// </summary>
		private bool isSelected;

		public CoEProbeUnitDetailViewModel() : this(null, 0) { }
		public CoEProbeUnitDetailViewModel(DMBaseViewModel parent, int id) : base(parent, id) 
        {
			// ID 0 gets the first-unit caption and any other ID the second.
			this.Name = ID == 0 ? Culture.Strings.Probe_unit_1_configuration : Culture.Strings.Probe_unit_2_configuration;
        }

        public DMInverterChannelType DrvChannel { get; private set; }

        public override void Init(DriveLogic driveLogic, IDriveTree idrvTree)
        {
            base.Init(driveLogic, idrvTree);
            if (this.DrvTree != null)
            {
                // Only a drive tree that is an inverter channel sets DrvChannel; otherwise
                // RefreshView finds no channel and does nothing.
                if (this.DrvTree is DMInverterChannelType)
                {
                    this.DrvChannel = (DMInverterChannelType)this.DrvTree;
                }
            }
        }

		public override async Task<bool> RefreshView(TcDMRefreshMode eRequestMode = TcDMRefreshMode.Normal)
        {
            if (this.DrvChannel != null && this.DrvChannel.ProbeUnit != null && this.DrvChannel.ProbeUnit.Count > 0)
            {
                // Matching is by ID, so view model 0 binds to the unit with ID 0; with no match
                // the model becomes null and no notifications are raised.
                this.model = this.DrvChannel.ProbeUnit.FirstOrDefault(p => p.ID == this.ID);
                if (model != null)
                {
                    this.PageInfo = Culture.Strings.Please_activate_the_TwinCAT_Sy;

	                // These names must match the bound property names exactly, including the
	                // spelling of the value source properties, or the view keeps stale values.
	                base.RaisePropertyChanged("IsSelected");
	                base.RaisePropertyChanged("SupportedSignals");
	                base.RaisePropertyChanged("SelectedSignal");
	                base.RaisePropertyChanged("ActivePositiveEdge");
	                base.RaisePropertyChanged("ActiveNegativeEdge");
	                base.RaisePropertyChanged("IsProbeValueSourceChangable");
                    base.RaisePropertyChanged("SupportedProbeValueSoruces");
                    base.RaisePropertyChanged("ProbeValueSoruce");
                }

            }
            // Always reports success; the work above runs synchronously.
            return await Task.FromResult(true);
        }
		
		public bool IsSelected
		{
			get
			{
				this.isSelected = this.model != null && this.model.IsConfigured;
				return this.isSelected;
			}
			set
			{
				if (this.isSelected == value)
				{
					return;
				}
				this.isSelected = value;
				this.OnSelectedChanged();
			}
		}

		/// <summary>
		/// async void, so setters that call this continue without waiting for the push to the drive
		/// logic or the refresh.
		/// </summary>
		private async void OnSelectedChanged()
		{
			if (this.model != null && this.TcLogic != null)
			{
				if (this.isSelected)
				{
					// When the negative edge is not active, the positive edge is switched on as
					// well.
					this.model.IsConfigured = true;
					if (this.model.ProbeControl != null && (!(this.model.ProbeControl.ActiveNegativeEdge) && !(this.model.ProbeControl.ActiveNegativeEdge)))
					{
						this.model.ProbeControl.ActivePositiveEdge = true;
					}

					// The drive logic receives the whole unit, so signal, edge and source changes
					// made before this call are applied with it.
					TcLogic.TrySetDigitalIOFunction(DrvTree, model);
				}
				else
				{
					this.model.IsConfigured = false;
					TcLogic.TrySetDigitalIOFunction(DrvTree, model);
				}

			    // The parent is refreshed when one exists; otherwise this view re-reads the model
			    // and raises its own notifications.
			    if (ParentVM != null)
			    {
			        await ParentVM.RefreshView();
			    }
			    else
			    {
			        await RefreshView();
			    }
            }
		}

		public List<string> SupportedSignals
		{
			get
			{
				try
				{
					// Only mux 0 is shown; a null or empty Mux throws, and the catch turns that
					// into a null result.
					if (this.model?.Mux[0] != null)
					{
						return this.model.Mux[0].SupportedSignals.Select(p => p.ToString()).ToList();
					}
				}
				catch
				{
					/*NOP*/
				}
				return null;
			}
		}
		
		public string SelectedSignal
		{
			get
			{
				try
				{
					if (this.model?.Mux[0] != null)
					{
						return this.model.Mux[0].SignalSelection.ToString();
					}
				}
				catch
				{
					/*NOP*/
				}
				return null;

			}
			set
			{
				try
				{
					if (this.model?.Mux[0] != null)
					{
						// Signals are compared by their text, the same strings SupportedSignals
						// produces for the view.
						if (this.model.Mux[0].SignalSelection.ToString() == value)
						{
							return;
						}

                        // A value matching no supported signal yields FirstOrDefault's default,
                        // which is then written.
                        ProbeUnitSignalType signal = this.model.Mux[0].SupportedSignals.FirstOrDefault(p => p.ToString() == value);
						this.model.Mux[0].SignalSelection = signal;
						this.OnSelectedChanged();
					}
				}
				catch (Exception)
				{
					/*NOP*/
				}
			}
		}

		public bool ActivePositiveEdge
		{
			get
			{
				try
				{
					return (this.model?.ProbeControl != null) ? this.model.ProbeControl.ActivePositiveEdge : false;
				}
				catch (Exception)
				{
					/*NOP*/
				}
				return false;
			}
			set
			{
				try
				{
					if (this.model?.ProbeControl != null)
					{
						if (this.model.ProbeControl.ActivePositiveEdge == value)
						{
							return;
						}
						this.model.ProbeControl.ActivePositiveEdge = value;

						// Example: with CanActivateBothPosAndNegEdge false and the negative edge
						// on, setting this to true leaves only the positive edge active; when both
						// are allowed, both stay on.
						if (value && !this.model.ProbeControl.CanActivateBothPosAndNegEdge)
						{
							this.model.ProbeControl.ActiveNegativeEdge = false;
						}
                        this.OnSelectedChanged();
					}
				}
				catch (Exception)
				{
					/*NOP*/
				}	
			}
		}

		public bool ActiveNegativeEdge
		{
			get
			{
				try
				{
					return (this.model?.ProbeControl != null) ? this.model.ProbeControl.ActiveNegativeEdge : false;
				}
				catch (Exception)
				{
					/*NOP*/
				}
				return false;
			}
			set
			{
				try
				{
					if (this.model != null)
					{
						if (this.model.ProbeControl.ActiveNegativeEdge == value)
						{
							return;
						}
						this.model.ProbeControl.ActiveNegativeEdge = value;

						// Mirror of the positive-edge rule: the positive edge is cleared when both
						// edges cannot be active together.
						if (value && !this.model.ProbeControl.CanActivateBothPosAndNegEdge)
						{
							this.model.ProbeControl.ActivePositiveEdge = false;
						}

						this.OnSelectedChanged();
					}
				}
				catch (Exception)
				{
					/*NOP*/
				}
			}
		}

		public bool IsProbeValueSourceChangable
	    {
	        get
	        {
                // We can change the ProbeValueSource when there are more than one supported.
		        try
		        {
		            if (this.model!=null)
		            {
		                // A null list gives null > 1, which is false, so one source or none cannot
		                // be changed.
		                return this.model.SupportedProbeValueSources?.Count > 1;
		            }
		        }
		        catch
		        {
		        }
		        return false;
	        }
	    }

	    public List<string> SupportedProbeValueSoruces
	    {
	        get
	        {
                try
                {
                    if (this.model?.SupportedProbeValueSources != null)
                    {
                        return this.model.SupportedProbeValueSources.Select(p => p.ToString()).ToList();
                    }
                }
                catch
                {
                    
                }
                return null;
            }
	    }
	    
        public string ProbeValueSoruce
        {
            get
            {
                try
                {
                    if (this.model != null)
                    {
                        return model.ProbeValueSource.ToString();
                    }
                }
                catch
                {
                   
                }
                // With no model, the text of the enum's default value is returned.
                return default(ProbeUnitTypeProbeValueSource).ToString();
            }
            set
            {
                try
                {
                    if (this.model != null)
                    {
                        // Text that does not parse leaves the enum's default value, which is then
                        // compared and stored like any other.
                        Enum.TryParse(value, out ProbeUnitTypeProbeValueSource probeValueSrc);

                        if (this.model.ProbeValueSource == probeValueSrc)
                        {
                            return;
                        }
                        this.model.ProbeValueSource = probeValueSrc;
                        // The drive logic is updated only while the unit is configured; otherwise
                        // the new source stays in the model until the unit is next selected.
                        if (IsSelected)
                        {
                            this.OnSelectedChanged();
                        }
                        
                    }
                }
                catch
                {
                    /*NOP*/
                }
            }
        }
	}
}
