namespace TwinCAT.BaseUI {
	using System;
	using System.Collections.Generic;
	using Microsoft.Win32;
	using System.Windows.Forms;
	using System.Drawing;
	using TwinCAT.Utilities.UI;

	/// <summary>
	/// Properties wrapper. The intent of this wrapper is to work
	/// on the Win32 AX-style of a property grid item. This way, property
	/// can be added and removed from the grid. This control serves
	/// as a default Win32 property control, that is, data/properties
	/// belonging to a category and not all being of same caliber.
	/// </summary>
	public class PropertiesControl : UserControl, ISerializeLayoutState {
		// Required designer variable.
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Item for property
		/// </summary>
		class PropertyItem : ListViewItem {
			/// <summary>
			/// Property exposes getters only, so the three cells filled here never need refreshing.
			/// To show a new value, remove the property and add it again.
			/// </summary>
			private Property _property;

			/// <summary>
			/// Sub-items follow the column order: caption, then value, then description.
			/// </summary>
			public PropertyItem(Property property)
				: base(property.Caption) {
				this.SubItems.Add(property.Value);
				this.SubItems.Add(property.Description);
				this._property = property;
			}

			public Property Property {
				get { return this._property; }
			}
		}

		/// <summary>
		/// For maintainence
		/// </summary>
		private List<Property> _properties = new List<Property>();
		/// <summary>
		/// Maps each property to its row, so removal and selection need no search through the
		/// ListView. It always holds exactly the properties in _properties.
		/// </summary>
		private Dictionary<Property, PropertyItem> _dict
			= new Dictionary<Property, PropertyItem>();

		public PropertiesControl() {
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		private SerializableListView listView1;
		private System.Windows.Forms.ColumnHeader columnName;
		private System.Windows.Forms.ColumnHeader columnValue;
		private System.Windows.Forms.ColumnHeader columnDescription;

		public void BeginUpdate() {
			this.listView1.BeginUpdate();
		}

		public void EndUpdate() {
			this.listView1.EndUpdate();
		}

		/// <summary>
		/// Duplicates are found by reference because Property does not override Equals. Two
		/// distinct instances with equal content are both accepted.
		/// </summary>
		public void AddProperty(Property property) {
			if (this._properties.Contains(property)) {
				throw new Core.ErrorException("Property already contained!");
			}
			this.listView1.BeginUpdate();
			try {
				PropertyItem item = new PropertyItem(property);
				// The dictionary is filled first, so if it throws, the list and the view stay
				// unchanged.
				this._dict.Add(property, item);
				this._properties.Add(property);
				this.listView1.Items.Add(item);
			} finally {
				this.listView1.EndUpdate();
			}
		}

		/// <summary>
		/// Returns false without touching the view when the property was never added.
		/// </summary>
		public bool RemoveProperty(Property property) {
			if (this._properties.Contains(property)) {
				this.listView1.BeginUpdate();
				try {
					this.listView1.Items.Remove(this._dict[property]);
					this._dict.Remove(property);
					this._properties.Remove(property);
				} finally {
					this.listView1.EndUpdate();
				}
				return true;
			}
			return false;
		}

		public void Clear() {
			this.listView1.Items.Clear();
			this._dict.Clear();
			this._properties.Clear();
		}

		/// <summary>
		/// Returns a copy, so changing it adds or removes no rows.
		/// </summary>
		public IList<Property> Properties {
			get { return new List<Property>(_properties); }
		}

		public IList<Property> SelectedProperty {
			get {
				List<Property> selection = new List<Property>();
				foreach (PropertyItem item in this.listView1.SelectedItems) {
					selection.Add(item.Property);
				}
				return selection;
			}
		}

		/// <summary>
		/// Added properties missing from the selection are deselected. Entries of the selection
		/// that were never added are ignored.
		/// </summary>
		public void Select(IList<Property> selection) {
			foreach (Property p in this._properties) {
				this._dict[p].Selected = selection.Contains(p);
			}
		}

		/// <summary>
		/// ListView counts nested BeginUpdate calls, so the per-item calls in AddProperty repaint
		/// only at the outer EndUpdate. If a duplicate throws partway, the items added before it
		/// remain.
		/// </summary>
		public void AddRange(IList<Property> props) {
			this.listView1.BeginUpdate();
			try {
				foreach (Property p in props) {
					AddProperty(p);
				}
			} finally {
				this.listView1.EndUpdate();
			}
		}

		/// <summary>
		/// Properties that are not present are skipped silently.
		/// </summary>
		public void RemoveRange(IList<Property> props) {
			this.listView1.BeginUpdate();
			try {
				foreach (Property p in props) {
					RemoveProperty(p);
				}
			} finally {
				this.listView1.EndUpdate();
			}
		}

		/// <summary>
		/// Menu popup stuff
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void listView1_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e) {
			// Only the right button asks for a menu. Derived classes supply it by overriding
			// OnPopupContextMenu.
			if (e.Button == MouseButtons.Right) {
				OnPopupContextMenu();
			}
		}

		protected virtual void OnPopupContextMenu() {
		}

		#region ISerializeLayoutState Members

		/// <summary>
		/// Only the list's column layout is saved, not the properties shown.
		/// </summary>
		public string SerializeState() {
			return this.listView1.SerializeState();
		}

		public void DeserializeState(string state) {
			this.listView1.DeserializeState(state);
		}

		#endregion
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PropertiesControl));
			this.listView1 = new TwinCAT.BaseUI.SerializableListView();
			this.columnName = new System.Windows.Forms.ColumnHeader();
			this.columnValue = new System.Windows.Forms.ColumnHeader();
			this.columnDescription = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// listView1
			// 
			this.listView1.AccessibleDescription = null;
			this.listView1.AccessibleName = null;
			resources.ApplyResources(this.listView1, "listView1");
			this.listView1.BackgroundImage = null;
			this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnName,
            this.columnValue,
            this.columnDescription});
			this.listView1.Font = null;
			this.listView1.Name = "listView1";
			this.listView1.UseCompatibleStateImageBehavior = false;
			this.listView1.View = System.Windows.Forms.View.Details;
			this.listView1.MouseClick += new System.Windows.Forms.MouseEventHandler(this.listView1_MouseClick);
			// 
			// columnName
			// 
			resources.ApplyResources(this.columnName, "columnName");
			// 
			// columnValue
			// 
			resources.ApplyResources(this.columnValue, "columnValue");
			// 
			// columnDescription
			// 
			resources.ApplyResources(this.columnDescription, "columnDescription");
			// 
			// PropertiesControl
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackgroundImage = null;
			this.Controls.Add(this.listView1);
			this.Font = null;
			this.Name = "PropertiesControl";
			this.ResumeLayout(false);
		}
		#endregion
	}

	/// <summary>
	/// For maintaining data of a property
	/// </summary>
	public class Property {
		private string _name;
		private string _caption;
		private string _value;
		private string _defaultValue;
		private string _description;

		/// <summary>
		/// Construct from all the data
		/// </summary>
		/// <param name="name"></param>
		/// <param name="caption"></param>
		/// <param name="value"></param>
		/// <param name="description"></param>
		public Property(string name, string caption, string value, string description) {
			this._caption = caption;
			this._name = name;
			this._value = value;
			this._description = description;
		}

		public string Name {
			get { return this._name; }
		}

		public string Caption {
			get { return this._caption; }
		}

		public string Value {
			get { return this._value; }
		}

		public string DefaultValue {
			get { return this._defaultValue; }
		}

		public string Description {
			get { return this._description; }
		}
	}
}
