using System;
using System.IO;
using System.Xml;
using TwinCAT.Scope2.Communications;

namespace Examples.Scope
{
    /// <summary>
    /// Saves the settings of an export (format options, silent flag, folder) to an exporter
    /// settings file, as the export dialog does when it closes, and loads the file again.
    /// </summary>
    public class ExportSettingsVerb : IVerb
    {
        public string Name => "exportsettings";
        public string Usage => "<settings.xml> <CSV|BIN|DAT|TDMS|SVD|Event> <export file path> [silent]  (exporter settings saved and loaded)";

        public int Run(string[] args)
        {
            // Enum.Parse is case-sensitive, so the format must match a name in the usage exactly.
            var format = (ExportFormat)Enum.Parse(typeof(ExportFormat), args[1]);
            FormatProperties properties = FormatProperties.GetFormatProperties(format);
            // Only CSV and TDMS get options set here. The other formats are saved with the values
            // GetFormatProperties returns.
            if (properties is CSVProperties csv)
            {
                csv.Seperator = CSVSeperator.Semicolon;
                csv.DecimalMark = ".";
                csv.HeaderKonfiguration = HeaderKonfig.Name | HeaderKonfig.SampleTime | HeaderKonfig.Unit;
                csv.MarkerTables.Add("Pressures/Limit");
            }
            else if (properties is TDMSProperties tdms)
            {
                tdms.Author = "Press line";
                tdms.GroupBy = TDMSGroupBY.Channel;
            }
            var config = new ExportKonfiguration { Format_Properties = properties, FilePath = args[2], Silent = args.Length > 3 && args[3] == "silent" };
            bool saved = new ExporterSettings().Save(args[0], config);
            Console.WriteLine("saved: " + saved);
            // A fresh instance is used so that the values printed come from the file, not from the
            // object that was saved.
            var settings = new ExporterSettings();
            bool loaded = settings.Load(args[0]);
            Console.WriteLine("loaded: " + loaded + ", silent " + settings.Silent + ", folder " + settings.FilePath);
            // The properties for the same format are taken from the loaded settings. Any format
            // not matched earlier falls through to EventProperties.
            FormatProperties back = format == ExportFormat.CSV ? settings.CsvProperties : format == ExportFormat.BIN ? settings.BinProperties
                : format == ExportFormat.DAT ? settings.DatProperties : format == ExportFormat.TDMS ? settings.TdmsProperties
                : format == ExportFormat.SVD ? (FormatProperties)settings.SvdProperties : settings.EventProperties;
            using (var text = new StringWriter())
            {
                // The writer is disposed, which flushes it, before the text is read.
                using (var writer = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true, Indent = true }))
                    back.WriteXML(writer);
                Console.WriteLine(back.Format + " (" + back.Extension + "):");
                Console.WriteLine(text);
            }
            // Output is printed even when saving or loading failed. Either failure gives exit code
            // 2.
            return saved && loaded ? 0 : 2;
        }
    }
}
