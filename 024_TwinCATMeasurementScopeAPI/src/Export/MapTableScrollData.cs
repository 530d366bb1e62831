/*
 * Represents a database table in the mapping wizard, showing its title and sample time and holding
 * column entries as children. CreateTableDefintion builds a new table definition from the column
 * children, and Clear unmaps every clearable child. Renaming the table updates both texts through
 * the title event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WizardBaseNS = TwinCAT.Measurement.WizardBase;
using Scope2NS = TwinCAT.Scope2;
using DBNS = TF6420DBSrv.DatabaseTypes;

namespace TwinCAT.Measurement.Scope.API.Export
{
   public partial class MapTableScrollData : WizardBaseNS.ScrollData<Scope2NS.Communications.DataBaseTableDefinition>, IClearable
   {
      private uint _SampleTime;
      
      public MapTableScrollData(Scope2NS.Communications.DataBaseTableDefinition data) : base(data)
      {
         this.Text = data.Title;
         this.UpdateAdditionalText();
         data.TitleChanged += this.Table_TitleChanged;
      }

      private void UpdateAdditionalText()
      {
         // Rebuilt whenever the title or the sample time changes, so the brackets always show the
         // current sample time.
         this.AdditionalText = this.Data.Title + " (" + this.SampleTime.ToSampleTimeString() + ")";
      }

      public uint SampleTime
      {
         get { return this._SampleTime; }
         set
         {
            if(value != this._SampleTime)
            {
               this._SampleTime = value;
               this.UpdateAdditionalText();
            }
         }
      }

      public Scope2NS.Communications.DataBaseTableDefinition CreateTableDefintion()
      {
         // Only children of type MapColumnScrollData2 become columns, in child order; other
         // children are left out.
         return new Scope2NS.Communications.DataBaseTableDefinition()
         {
            Title = this.Data.Title,
            Columns = new List<Scope2NS.Communications.DataBaseColumnDefintion>(
               this.Children.OfType<MapColumnScrollData2>().Select(x => x.CreateDefinition()))
         };
      }

      public void Clear()
      {
         // Children that cannot be cleared are skipped.
         foreach(IClearable clearable in this.Children.OfType<IClearable>())
         {
            clearable.Clear();
         }
      }

      private void Table_TitleChanged(object sender, EventArgs e)
      {
         this.Text = this.Data.Title;
         this.UpdateAdditionalText();
      }
   }
}
