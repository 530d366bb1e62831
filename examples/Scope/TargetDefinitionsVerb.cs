using System;
using System.Linq;
using System.Xml.Linq;
using TwinCAT.Scope2.Communications.TargetDefinitions;

namespace Examples.Scope
{
    /// <summary>
    /// Reads the target definitions of an XML file (one TargetInfo element per input source),
    /// prints them, checks that each compares equal to its copy and shows which of them name the
    /// same target.
    /// </summary>
    public class TargetDefinitionsVerb : IVerb
    {
        public string Name => "targets";
        public string Usage => "<targets.xml>  (target definitions: input sources, contexts, records, comparison)";

        public int Run(string[] args)
        {
            // A list, so targets can be paired by index below.
            var targets = new TargetDefinitionCollection(XElement.Load(args[0])).ToList();
            bool all = true;
            // Every element is cast to an input source; any other kind throws
            // InvalidCastException.
            foreach (TargetDefinition_InputSource target in targets)
            {
                Console.WriteLine(target.TargetId + ": " + target.GetType().Name.Replace("TargetDefinition_", "") + " " + target.WriteMainContent().ToString(SaveOptions.DisableFormatting)
                    + (target.SystemAlias != null ? " alias " + target.SystemAlias : ""));
                foreach (ContextCycleTime context in target.ContextCycleTimes)
                    Console.WriteLine("   context " + context.Context + ": " + context.CycleTime + " ticks");
                if (target is TargetDefinition_InputSourceHistorical historical)
                    foreach (RecordTimeRange record in historical.Records)
                        Console.WriteLine("   record " + record.Record.ID + " " + record.Record.Alias + " " + record.Record.TimeRange.StartTime.ToUniversalTime().ToString("u") + " .. "
                            + record.Record.TimeRange.EndTime.ToUniversalTime().ToString("u") + ", " + record.Selections.Count + " selection(s), tags "
                            + string.Join(" ", record.Record.Tags.Select(t => t.Name + "=" + t.Value)));
                // The clone is compared with all content settings. One mismatch makes the exit
                // code 2.
                bool copyEqual = target.Compare((TargetDefinition_InputSource)target.Clone(), TargetDefinitionContentSettings.All);
                all &= copyEqual;
                Console.WriteLine("   copy compares " + (copyEqual ? "equal" : "DIFFERENT"));
            }
            // Each unordered pair is compared once (j > i), so 4 targets give 6 comparisons.
            for (int i = 0; i < targets.Count; i++)
                for (int j = i + 1; j < targets.Count; j++)
                    if (targets[i].Compare(targets[j]))
                        Console.WriteLine("same target: " + targets[i].TargetId + " and " + targets[j].TargetId
                            + (targets[i].Compare(targets[j], TargetDefinitionContentSettings.All) ? "" : " (machine info differs)"));
            return all ? 0 : 2;
        }
    }
}
