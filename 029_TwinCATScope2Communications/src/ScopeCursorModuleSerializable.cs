/*
 * Holds the cursor list and the cursor table display options of a scope chart in serializable
 * form. Cursors are kept as a List<ScopeCursorSerializable>. The IScopeCursorModule.Cursors view
 * converts between that list and List<IScopeCursor>, wrapping incoming cursors in new
 * ScopeCursorSerializable objects. The ReadXml override adds nothing and passes straight to the
 * base class.
 */
namespace TwinCAT.Scope2.Communications
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;
    
    [Serializable]
    public class ScopeCursorModuleSerializable : ScopeSerializableBase, IScopeCursorModule
    {
        /// <summary>
        /// Starts with an empty cursor list, all three time columns shown, delta, hex and
        /// selected-only display off, and a precision of 6.
        /// </summary>
        public ScopeCursorModuleSerializable()
        {
            this.cursors = new List<ScopeCursorSerializable>();
            this.absTimeVisible = true;
            this.chartTimeVisible = true;
            this.deltaValues = false;
            this.recordTimeVisible = true;
            this.showSelectedOnly = false;
            this.hexValues = false;
            this.Precision = 6;
        }
        public override void ReadXml(System.Xml.XmlReader reader)
        {
            base.ReadXml(reader);
        }

        /// <summary>
        /// Assigns through the interface Cursors setter, so each source cursor is copied into a new
        /// ScopeCursorSerializable. icm and its Cursors must be non-null.
        /// </summary>
        public ScopeCursorModuleSerializable(IScopeCursorModule icm)
        {
            ((IScopeCursorModule)this).Cursors = icm.Cursors;
            this.AbsTimeVisible = icm.AbsTimeVisible;
            this.ChartTimeVisible = icm.ChartTimeVisible;
            this.DeltaValues = icm.DeltaValues;
            this.RecordTimeVisible = icm.RecordTimeVisible;
            this.ShowSelectedOnly = icm.ShowSelectedOnly;
            this.HexValues = icm.HexValues;
            this.Precision = icm.Precision;
        }

        private List<ScopeCursorSerializable> cursors;
        public List<ScopeCursorSerializable> Cursors
        {
            get { return this.cursors; }
            set { this.cursors = value; }
        }

        [XmlIgnore]
        System.Collections.Generic.List<IScopeCursor> IScopeCursorModule.Cursors
        {
            get 
            {
                // ConvertAll returns a new list holding the same cursor objects. Adding or
                // removing entries in the returned list leaves the stored list unchanged, but
                // changing a cursor inside it changes this module's cursor.
                return this.cursors.ConvertAll<IScopeCursor>((ScopeCursorSerializable scs) =>
                { return scs; });
            }
            set 
            {
                // Replaces the stored list rather than appending to it. A null value fails on the
                // ConvertAll call.
                this.cursors = value.ConvertAll<ScopeCursorSerializable>((IScopeCursor isc) =>
                { return new ScopeCursorSerializable(isc); });
            }
        }

        private bool showSelectedOnly;
        public bool ShowSelectedOnly
        {
            get { return this.showSelectedOnly; }
            set { this.showSelectedOnly = value; }
        }

        private bool absTimeVisible;
        public bool AbsTimeVisible
        {
            get { return this.absTimeVisible; }
            set { this.absTimeVisible = value; }
        }

        private bool recordTimeVisible;
        public bool RecordTimeVisible
        {
            get { return this.recordTimeVisible; }
            set { this.recordTimeVisible = value; }
        }

        private bool chartTimeVisible;
        public bool ChartTimeVisible
        {
            get { return this.chartTimeVisible; }
            set { this.chartTimeVisible = value; }
        }

        private bool deltaValues;
        public bool DeltaValues
        {
            get { return this.deltaValues; }
            set { this.deltaValues = value; }
        }

        private bool hexValues;
        public bool HexValues
        {
            get { return this.hexValues; }
            set { this.hexValues = value; }
        }
        private int precision;
        public int Precision
        {
            get { return this.precision; }
            set { this.precision = value; }
        }
    }
}
