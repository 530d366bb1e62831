/*
 * Represents a database table in the mapping tree. Its text follows the table title, and its
 * additional text adds the table's sample time. CreateTableDefintion collects definitions from its
 * column children, and Clear unmaps every clearable child.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TwinCAT.Measurement.WizardBase;
using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.API.Export
{
    public class MapTableScrollData : ScrollData<DataBaseTableDefinition>, IClearable
    {
        private uint _SampleTime;
        public MapTableScrollData(DataBaseTableDefinition data) :
            base(data)
        {
            Text = data.Title;
            UpdateAdditionalText();
            data.TitleChanged += new EventHandler(Table_TitleChanged);
        }




        /// <summary>
        /// Recomputed whenever the title or the sample time changes, so the text always pairs both
        /// current values.
        /// </summary>
        private void UpdateAdditionalText()
        {
            AdditionalText = data.Title + " (" + SampleTime.ToSampleTimeString() + ")";
        }

        #region Columnproperties

        public uint SampleTime
        {
            get
            {
                return _SampleTime;
            }
            set
            {
                if (value != _SampleTime)
                {
                    _SampleTime = value;
                    UpdateAdditionalText();
                }
            }
        }
        #endregion Columnproperties

        public DataBaseTableDefinition CreateTableDefintion()
        {
            return new DataBaseTableDefinition
            {
                Title = data.Title,
                Columns = new List<DataBaseColumnDefintion>(this.Children.OfType<MapColumnScrollData2>().Select(x => x.CreateDefinition()))
            };
        }

        public void Clear()
        {
            // Each child's Clear can still be cancelled by that child's own validation handlers.
            foreach (var item in Children.OfType<IClearable>())
            {
                item.Clear();
            }
        }

        void Table_TitleChanged(object sender, EventArgs e)
        {
            Text = data.Title;
            UpdateAdditionalText();
        }
    }
}
