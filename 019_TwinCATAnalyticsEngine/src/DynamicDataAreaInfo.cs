using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Privalix.TwinCAT.TypeSystem;

namespace TwinCAT.Analytics.Engine
{
    /// <summary>
    /// The description of a dynamic data area (flagged array-of-byte), read from the area's Xml:
    /// &lt;Dynamics&gt;&lt;Dynamic Name="" DisplayName="" BaseType="{type guid}" SymbolType="Array|Single"&gt;
    /// &lt;Property Name="" Value=""/&gt; &lt;Dimension Size="n" Upper="parameter" Lower="parameter"/&gt;
    /// &lt;/Dynamic&gt;&lt;/Dynamics&gt;. A dimension whose size relates to parameters takes it from their values:
    /// the upper one alone gives the count, with a lower one the size is upper - lower + 1.
    /// </summary>
    public class DynamicDataAreaInfo
    {
        internal ITcDataArea _onlineDataArea;
        internal ITcDataArea _configDataArea;
        private readonly List<Dynamic> _dynamics = new List<Dynamic>();

        internal DynamicDataAreaInfo(ITcDataArea onlineDataArea, ITcDataArea configDataArea)
        {
            _onlineDataArea = onlineDataArea;
            _configDataArea = configDataArea;
            // Each Dynamic element under the root becomes one entry. Malformed Xml throws here.
            foreach (XElement dyn in XElement.Parse(onlineDataArea.Xml).Elements("Dynamic"))
            {
                _dynamics.Add(new Dynamic(this, dyn));
            }
        }

        public event EventHandler ContentChanged;

        public IEnumerable<Dynamic> Dynamics
        {
            get { return _dynamics; }
        }

        public TcDataAreaType AreaType
        {
            get { return _onlineDataArea.AreaType; }
        }

        /// <summary>
        /// Reads the sizes from the related parameters; true if one changed.
        /// </summary>
        public bool UpdateRelationals()
        {
            bool changed = false;
            foreach (Dimension dim in _dynamics.SelectMany(d => d.Dimensions))
            {
                // A dimension without an upper parameter keeps the fixed Size from the Xml.
                if (dim.RelatedItem_Upper == null)
                    continue;
                int upper = Convert.ToInt32(dim.RelatedItem_Upper.ReadValue());
                // Example: upper 9 and lower 0 give 10; upper 5 with no lower parameter gives 5.
                int size = dim.RelatedItem_Lower == null ? upper : upper - Convert.ToInt32(dim.RelatedItem_Lower.ReadValue()) + 1;
                // A lower bound above the upper one would give a negative size, e.g. upper 2 and
                // lower 5 give -2, which is held at 0.
                size = Math.Max(0, size);
                if (size != dim.Size)
                {
                    dim.Size = size;
                    changed = true;
                }
            }
            return changed;
        }

        private void RelatedItem_OnWriteValue(object sender, TwinCAT.Measurement.ProjectBase.ValueEventArgs e)
        {
            // Listeners hear only of writes that changed a size.
            if (UpdateRelationals())
            {
                ContentChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public class Dynamic
        {
            internal Dynamic(DynamicDataAreaInfo info, XElement dyn)
            {
                Name = (string)dyn.Attribute("Name");
                // Without a DisplayName, the Name is shown.
                DisplayName = (string)dyn.Attribute("DisplayName") ?? Name;
                // Guid.Parse throws when BaseType is missing or not a Guid.
                BaseTypeId = Guid.Parse((string)dyn.Attribute("BaseType"));
                // Any SymbolType other than "Array", or none, counts as Single.
                SymbolType = (string)dyn.Attribute("SymbolType") == "Array" ? DynamicDataAreaSymbolType.Array : DynamicDataAreaSymbolType.Single;
                Properties = dyn.Elements("Property").Select(p => new KeyValuePair<string, string>((string)p.Attribute("Name"), (string)p.Attribute("Value"))).ToList();
                Dimensions = dyn.Elements("Dimension").Select(d => new Dimension(info, d)).ToList();
            }

            public string Name { get; private set; }
            public string DisplayName { get; private set; }
            public Guid BaseTypeId { get; private set; }
            public DynamicDataAreaSymbolType SymbolType { get; private set; }
            public IEnumerable<KeyValuePair<string, string>> Properties { get; private set; }
            public IList<Dimension> Dimensions { get; private set; }
        }

        public class Dimension
        {
            private readonly DynamicDataAreaInfo _info;
            private ModuleParameter _upper;
            private ModuleParameter _lower;

            internal Dimension(DynamicDataAreaInfo info, XElement dim)
            {
                _info = info;
                // A dimension without a Size attribute starts at 0.
                Size = (int?)dim.Attribute("Size") ?? 0;
                RelatesToParameter_Upper = (string)dim.Attribute("Upper");
                RelatesToParameter_Lower = (string)dim.Attribute("Lower");
            }

            public int Size { get; internal set; }
            public string RelatesToParameter_Upper { get; private set; }
            public string RelatesToParameter_Lower { get; private set; }

            /// <summary>
            /// The parameter that gives the upper bound; a write to it resizes the area.
            /// </summary>
            public ModuleParameter RelatedItem_Upper
            {
                get { return _upper; }
                set { _upper = Relate(_upper, value); }
            }

            public ModuleParameter RelatedItem_Lower
            {
                get { return _lower; }
                set { _lower = Relate(_lower, value); }
            }

            private ModuleParameter Relate(ModuleParameter old, ModuleParameter value)
            {
                // The old parameter is unhooked first, so a replaced parameter no longer resizes
                // the area. Setting the same parameter again leaves exactly one handler, and null
                // only unhooks.
                if (old != null)
                    old.OnWriteValue -= _info.RelatedItem_OnWriteValue;
                if (value != null)
                    value.OnWriteValue += _info.RelatedItem_OnWriteValue;
                return value;
            }
        }
    }
}
