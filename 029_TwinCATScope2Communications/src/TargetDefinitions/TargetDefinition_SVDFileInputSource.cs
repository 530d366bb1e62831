/*
 * Describes a recorded scope file as a historical data source: Init reads a file path and a list
 * of cycle-time entries from a ScopeFileAddress element, WriteMainContent writes the path back,
 * and Compare matches sources by the base fields and a case-insensitive path. Clone round-trips
 * through WriteXElement and the XElement constructor.
 */
using System;
using System.Xml.Linq;

using TwinCAT.TargetBrowser.Utilities;

namespace TwinCAT.Scope2.Communications.TargetDefinitions
{
    public class TargetDefinition_SVDFileInputSource : TargetDefinition_InputSourceHistorical
    {
        public TargetDefinition_SVDFileInputSource(XElement xTargetInfo)
            : base(xTargetInfo)
        {
        }

        public TargetDefinition_SVDFileInputSource(string scopeFileInputSource)
            : base(scopeFileInputSource)
        {
        }

        public TargetDefinition_SVDFileInputSource()
        {
        }

        protected override void Init(XElement xTargetInfo)
        {
            base.Init(xTargetInfo);

            try
            {
                var xScopeFileAddress = xTargetInfo.Element(XName.Get("ScopeFileAddress"));

                var fileName = xScopeFileAddress.Element(XName.Get("FilePath"));
                // A missing FilePath becomes an empty string rather than null; a missing
                // ScopeFileAddress element throws and is turned into a FormatException.
                if (fileName != null)
                {
                    FilePath = fileName.Value;
                }
                else
                {
                    FilePath = "";
                }

                // Each CycleTime child adds one ContextCycleTime to the inherited list; with none
                // present the list stays as the base left it.
                foreach (var item in xScopeFileAddress.Elements(XName.Get("CycleTime")))
                {
                    ContextCycleTimes.Add(new ContextCycleTime(item));
                }
            }
            catch
            {
                throw new FormatException("The SVD input source is in a wrong format.");
            }
        }

        public string FilePath { get; set; }

        public override SymbolInfo CreateSymbolInfo(XElement symbolElement)
        {
            throw new NotImplementedException();
        }
        public override object Clone()
        {
            return new TargetDefinition_SVDFileInputSource(WriteXElement(TargetDefinitionContentSettings.All));
        }

        public override XElement WriteMainContent()
        {
            // Only FilePath is written into this element; the CycleTime entries read by Init are
            // not emitted here.
            XElement xScopeFileInfo = new XElement("ScopeFileAddress");

            XElement xFileName = new XElement("FilePath", FilePath);
            xScopeFileInfo.Add(xFileName);

            return xScopeFileInfo;
        }

        public override bool Compare(TargetDefinition_InputSource compSource, TargetDefinitionContentSettings settings = TargetDefinitionContentSettings.Default)
        {
            TargetDefinition_SVDFileInputSource compSVDInputsource = compSource as TargetDefinition_SVDFileInputSource;
            if (compSVDInputsource == null) return false;

            if (!base.Compare(compSource, settings)) return false;

            // Paths are compared ignoring case, so Data\Run.svd and data\run.SVD count as the same
            // source.
            if (string.Compare(FilePath, compSVDInputsource.FilePath, true) != 0) return false;

            return true;
        }
    }
}
