using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace TwinCAT.Scope2.Charting.ChartingBase
{
	/// <summary>
	/// Hilfsklasse zur vereinfachten Darstellung von Onlinemessungen
	/// </summary>
	public class MeasListBox : ListBox
	{
		private IContainer components;
		public MeasListBox()
		{
			InitializeComponent();
			// A fixed height; owner drawing of each row is left to the item itself.
			DrawMode = DrawMode.OwnerDrawFixed;
			ItemHeight = 19;
		}

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			// An empty list can still raise a draw call with an index that has no item.
			if (Items.Count > 0)
			{
				// Items that do not implement IMeasListBoxItem are not drawn at all.
				IMeasListBoxItem item = Items[e.Index] as IMeasListBoxItem;
				if (item != null) item.drawItem(e);
			}
		}

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
