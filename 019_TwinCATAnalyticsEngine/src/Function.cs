using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Drawing;
using Privalix.TwinCAT.TypeSystem;
using TwinCAT.Measurement.ProjectBase;

using Privalix.TwinCAT.RuntimeProxyLib;
using Privalix.TwinCAT.RuntimeAdapterLib;

namespace TwinCAT.Analytics.Engine
{	
	/// <summary>
	/// Element of type 'Function'.
	/// </summary>
	public class Function : Module
	{	
		ITcComObjectAdapterViewModel tcComVM;
        ITcModuleProperty _titleProp;
        ITcModuleProperty _networkProp;

        public int SerializedNetworkID;
		
		/// <summary>
		/// Builds the wrapper for one function module: reads its viewmodel, registers the
		/// module-wide and per-parameter callbacks, and binds the Title and NetworkId configuration
		/// properties, creating either one when it is absent.
		/// </summary>
		internal Function(TcComObjectAdapter obj, int instanceCount) : base(obj, instanceCount)
		{						
			callbacks = new List<ModuleCallback>();
			
			// Null when the adapter has no viewmodel extension; every viewmodel-dependent member
			// then returns early or false instead of calling through.
			tcComVM = (TcObject as ITcComObjectAdapter).AdapterExtensions.OfType<ITcComObjectAdapterViewModel>().FirstOrDefault();

			// set the module title and create callbacks, if any viewmodel exists
			Name = (obj.Instance as ITcComObjectProxy).Name;
			// if there is a viewmodel for the module create the parameter validation callback
			// needed for windowed parameter insertion for new parameter values
			if (tcComVM != null)
			{
				// create the functions callbacks
				string[] cb = null, pid = null, img = null;
				// A null symbol name asks for the callbacks of the module itself; these get
				// uint.MaxValue as their parameter id, which keeps them apart from parameter-bound
				// callbacks.
				tcComVM.GetParamCallbacks(null, ref cb, ref pid, ref img);
				if (cb != null)
				{
                    // cb, pid and img are read at the same index, so the viewmodel must return
                    // three arrays of equal length.
                    for (int i = 0; i < cb.Length; i++)
                    {
                        Image image = GetImage(img[i]);
                        ModuleCallback cb1 = new ModuleCallback(pid[i], cb[i], image, uint.MaxValue);
                        cb1.Called += new EventHandler(Callback_Called);
                        callbacks.Add(cb1);
                    }
				}
				// The three out arrays are reset before each call, so a parameter with no
				// callbacks can never reuse the previous parameter's results.
				foreach (ModuleParameter para in subMember.OfType<ModuleParameter>())
				{
					// create the functions parameter callbacks
					cb = null; pid = null; img = null;
					// add the parameter valiudate callback for the paramter
					para.ParameterValueValidation += new EventHandler<ParameterValueEventArgs>(Param_ParameterValueValidation);
                    tcComVM.GetParamCallbacks(para.SymbolName, ref cb, ref pid, ref img);
                    if (cb != null)
                    {
                        for (int i = 0; i < cb.Length; i++)
                        {
                            var image = GetImage(img[i]);
                            var cb1 = new ModuleCallback(pid[i], cb[i], image, para.Pid);
                            cb1.Called += new EventHandler(Callback_Called);
                            para.callbacks.Add(cb1);
                        }
                    }
				}
			}	

			// extract the instance id and the title 
			foreach (var attr in (obj as ITcComObjectAdapter).Configuration.Properties)
			{
                if (attr.Name == "NetworkId")
                {
                    int id = 0;
                    // A missing or non-numeric value leaves id at 0; the serialized copy keeps the
                    // value as loaded while NetworkID can change later.
                    int.TryParse(attr.Value, out id);
                    NetworkID = SerializedNetworkID = id;
                    _networkProp = attr;
                }
                if (attr.Name == "Title")
                {
                    Title = attr.Value;
                    _titleProp = attr;
                }
            }
            // Creates the property when the configuration has none, so later writes to Title and
            // NetworkID are persisted through it.
            if (_titleProp == null && TcObject != null)
            {
                _titleProp = (TcObject as ITcComObjectAdapter).Configuration.Properties.CreateItem("Title", Title, null);
            }
            if (_networkProp == null && TcObject != null)
            {
                _networkProp = (TcObject as ITcComObjectAdapter).Configuration.Properties.CreateItem("NetworkId", networkID.ToString(), null);
            }
		}

		List<ModuleCallback> callbacks;				
		/// <summary>
		/// Validation only asks the viewmodel; any other request writes the value through, because
		/// the viewmodel holds the parameter values.
		/// </summary>
		void Param_ParameterValueValidation(object sender, ParameterValueEventArgs e)
		{
			// Parameter values are hold in the viewmodel for the functions, so
			// inform the viewmodel about the new value.
			if (tcComVM == null)
				return;
			ModuleParameter para = sender as ModuleParameter;

			if (e.ValidateOnly)
				e.Valid = tcComVM.ValidateParamValue(para.SymbolName, e.Value);
			else
				tcComVM.SetParamValue(para.SymbolName, e.Value);
		}
		
		// this callback gets called, if a parameter callback gets called
		void Callback_Called(object sender, EventArgs e)
		{
			// The selected callback method of the viewmodel needs to be executed
			// the callback is hold in the viewmodel
			// a parameter value changed method of the callback is not required, because of the 
			// parameter_valuechange and parameter_validation callback,
			// therfore only the callback method itself is executed
			try
			{
				ModuleCallback cb = (ModuleCallback)sender;
				// Runs only the callback method itself; errors from the COM call go to the error
				// handler instead of reaching the event raiser.
				tcComVM.ParamCallback(cb.PID, cb.CallbackId);
			}
			catch (Exception ex)
			{
                Errorhandler(ex);
			}			
		}

		/// <summary>
		/// Tests whether the given value is a valid value for the base parameter
		/// </summary>
		/// <param name="value">parameter value</param>
		/// <returns>
		/// true if the value is a valid parameter value, false otherwise
		/// </returns>
		public bool ValidateParameterValue(object value)
		{
			if (tcComVM == null)
				return false;
			// A null symbol name addresses the base parameter of the module, not a named
			// sub-parameter.
			return tcComVM.ValidateParamValue(null, value);
		}

		/// <summary>
		/// Writes a value to the base parameter
		/// </summary>
		/// <param name="value">parameter value</param>
		public void WriteParameterValue(object value)
		{
			if (tcComVM == null)
				return;
			tcComVM.SetParamValue(null, value);
		}
		
		/// <summary>
		/// returns a collection of callback objects
		/// </summary>
		public ReadOnlyCollection<ModuleCallback> Callbacks
		{
			get { return callbacks.AsReadOnly(); }
		}
				

		/// <summary>
		/// returns an image object from an image string
		/// </summary>
		/// <param name="imgName">image definition string as parameter</param>
		/// <returns>the image given by the parameter or null if no image</returns>
		Image GetImage(string imgName)
		{
			// Always returns null, so every callback is created without an image.
			return null;
		}		

		[RefreshProperties(RefreshProperties.All), Category("Module"), Browsable(false)]
		public TcComObjectAdapter Task
		{
			get { return _task; }
			internal set
			{
				// A change happens only when the value differs and no TaskValidating handler
				// cancels it; PropertyChanging is raised only when a task was already set.
				if (_task != value && OnTaskValidating(value))
				{
					if (_task != null)
						OnBeforeTaskChanged();
					_task = value;
					OnTaskChanged();
				}
			}
		}

		protected internal virtual bool OnTaskValidating(TcComObjectAdapter value)
		{
			ValidatingEventArgs e = new ValidatingEventArgs(value);
			e.Cancel = false;
            TaskValidating?.Invoke(this, e);
			return !e.Cancel;
		}
		public event EventHandler<ValidatingEventArgs> TaskValidating;

		protected internal virtual void OnBeforeTaskChanged()
		{
			RaisePropertyChanging("Task");
		}
        TcComObjectAdapter _task;

		public event EventHandler TaskChanged;
		protected internal virtual void OnTaskChanged()
		{
			// Assigns the task to the first context of the configuration; clearing the task to
			// null assigns nothing and only raises the notifications.
			if (_task != null)
				(TcObject as ITcComObjectAdapter).
					AssignTask(_task, (TcObject as ITcComObjectAdapter).Configuration.Contexts[0].Id, 0);
			                    
            TaskChanged?.Invoke(this, EventArgs.Empty);
			RaisePropertyChanged("Task", true);
		}

        /// <summary>
        /// This method resets the module.
        /// </summary>
        public void Reset()
        {
            try
            {
                // The callback is looked up by the exact name "Reset"; when none exists, nothing
                // is done.
                ModuleCallback fbResetCallback = Callbacks.FirstOrDefault(cb => (cb.Name == "Reset"));
                if (fbResetCallback != null)
                    fbResetCallback.Call();
            }
            catch (Exception x)
            {
                Errorhandler(x);
            }
        }
        protected override void OnTitleChanged()
        {
            if (_titleProp != null)
            {
                // Mirrors the new title into the configuration property before the base
                // notification runs.
                _titleProp.Value = Title;
            }
            base.OnTitleChanged();
        }
        public int NetworkID
        {
            get { return networkID; }
            set
            {
                // Setting the same id again skips both the property write and the event.
                if (networkID != value)
                {
                    networkID = value;
                    OnNetworkIDChanged();
                }
            }
        }
        int networkID = 0;
        public event EventHandler NetworkIDChanged;
        protected internal virtual void OnNetworkIDChanged()
        {
            if (_networkProp != null)
            {
                // Stored in the configuration as a decimal string, the same form the constructor
                // parses.
                _networkProp.Value = networkID.ToString();
            }
            NetworkIDChanged?.Invoke(this, EventArgs.Empty);
        }
    }		
}
