using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace TwinCAT.Scope2.Communications.TargetDefinitions
{
    /// <summary>
    /// The cycle time of one task context of a target, in 100 ns ticks. XML form: a CycleTime
    /// element with the cycle time as its text and the context as its Context attribute (0 when
    /// missing).
    /// </summary>
    public class ContextCycleTime
    {
        public ContextCycleTime(int context, ulong cycleTime)
        {
            Context = context;
            CycleTime = cycleTime;
        }

        public ContextCycleTime(XElement xCycleTime)
            : this((int?)xCycleTime.Attribute("Context") ?? 0, ulong.Parse(xCycleTime.Value.Trim()))
        {
        }

        public XElement ToXElement()
        {
            return new XElement("CycleTime", new XAttribute("Context", Context), CycleTime);
        }

        public int Context { get; }

        public ulong CycleTime { get; }
    }

    /// <summary>
    /// The task contexts of a target with their cycle times, as CycleTime elements of a target
    /// definition.
    /// </summary>
    public class ContextCycleTimeCollection : List<ContextCycleTime>
    {
        /// <summary>
        /// Replaces the entries with the CycleTime elements of a target definition.
        /// </summary>
        public void Parse(XElement xTargetInfo)
        {
            Clear();
            AddRange(xTargetInfo.Elements("CycleTime").Select(x => new ContextCycleTime(x)));
        }

        /// <summary>
        /// Adds a CycleTime element per entry to a target definition.
        /// </summary>
        public void WriteTo(XElement xTargetInfo)
        {
            xTargetInfo.Add(this.Select(x => x.ToXElement()));
        }

        /// <summary>
        /// Same contexts with the same cycle times, in the same order.
        /// </summary>
        public override bool Equals(object obj)
        {
            ContextCycleTimeCollection other = obj as ContextCycleTimeCollection;
            return other != null && Count == other.Count
                && this.Zip(other, (a, b) => a.Context == b.Context && a.CycleTime == b.CycleTime).All(x => x);
        }

        public override int GetHashCode()
        {
            return Count;
        }
    }
}
