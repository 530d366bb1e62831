/*
 * Plain settings objects that bundle what is needed to produce one report. They hold an action, an
 * output format, a destination path, a file-name pattern, and optional e-mail, print and
 * report-definition details. Only ExecuteReportSettings has behaviour beyond storage: it maps its
 * format to a file extension and its action to a display label. ReportDefinition is created
 * eagerly, while the e-mail and print settings stay null until they are assigned.
 */
using System;

namespace TwinCAT.Scope2.Communications
{
    //helper class to move the whole file and 
    //all settings together

    public class ExecuteReportSettings
    {
        /// <summary>
        /// Default pattern used until FileNameFormat is set; nothing in this class expands its
        /// placeholders.
        /// </summary>
        private string fileNameFormat = "{CHART}_Report_{HH_mm_ss}";
        public ExecuteReportSettings()
        {
        }

        /// <summary>
        /// Left at the enum's zero value until assigned, as is reportFormat.
        /// </summary>
        ReportAction reportAction;
        public ReportAction ReportAction
        {
            get
            {
                return reportAction;
            }
            set
            {
                reportAction = value;
            }
        }

        string destinationPath;
        public string DestinationPath
        {
            get
            {
                return destinationPath;
            }
            set
            {
                destinationPath = value;
            }
        }

        ReportFormat reportFormat;
        public ReportFormat ReportFormat
        {
            get
            {
                return reportFormat;
            }
            set
            {
                reportFormat = value;
            }
        }
		
        public string FileNameFormat
        {
            get { return fileNameFormat; }
            set { fileNameFormat = value; }
        }

        ReportEMailSettings reportEMailSettings;
        public ReportEMailSettings ReportEMailSettings
        {
            get
            {
                return reportEMailSettings;
            }
            set
            {
                reportEMailSettings = value;
            }

        }

        ReportPrintSettings reportPrintSettings;
        public ReportPrintSettings ReportPrintSettings
        {
            get
            {
                return reportPrintSettings;
            }
            set
            {
                this.reportPrintSettings = value;
            }
        }


        /// <summary>
        /// Initialised so ReportDefinition is non-null by default, unlike the e-mail and print
        /// settings; the setter can still assign null.
        /// </summary>
        ReportDefinition reportDefinition = new ReportDefinition();
        public ReportDefinition ReportDefinition
        {
            get
            {
                return reportDefinition;
            }
            set
            {
                this.reportDefinition = value;
            }
        }
        /// <summary>
        /// Formats other than PDF, EXCEL and WORD fall through and yield an empty string, so a
        /// caller appending it gets a name with no extension.
        /// </summary>
        public string GetFileExtension()
        {
            string extension = "";
            switch (this.ReportFormat)
            {
                case ReportFormat.PDF: extension = ".pdf"; break;
                case ReportFormat.EXCEL: extension = ".xls"; break;
                case ReportFormat.WORD: extension = ".doc"; break;
            }
            return extension;
        }
        /// <summary>
        /// Builds a label such as "FileSave settings" for EXPORT; an action not listed gives just "
        /// settings".
        /// </summary>
        public override string ToString()
        {
            string retString = "";

            switch (this.ReportAction)
            {
                case ReportAction.EMAIL: retString += "EMail"; break;
                case ReportAction.EXPORT: retString += "FileSave"; break;
                case ReportAction.PRINT: retString += "Printing"; break;
            }
            retString += " settings";
            return retString;
        }
    }

    public class ReportPrintSettings
    {
        string printerName;
        public string PrinterName
        {
            get
            {
                return printerName;
            }
            set
            {
                this.printerName = value;
            }
        }

        /// <summary>
        /// A short allows values up to 32767, and no range check is done here.
        /// </summary>
        short numberOfCopies;
        public short NumberOfCopies
        {
            get
            {
                return numberOfCopies;
            }
            set
            {
                numberOfCopies = value;
            }
        }
    }

    public class ReportEMailSettings
    {
        string mailSubject;
        /// <summary>
        /// Define mail subject line
        /// </summary>
        public string MailSubject
        {
            get
            {
                return mailSubject;
            }
            set
            {
                this.mailSubject = value;
            }
        }

        string mailBodyText;
        public string MailBodyText
        {
            get
            {
                return mailBodyText;
            }
            set
            {
                mailBodyText = value;
            }
        }

        /// <summary>
        /// Stored by reference without copying, so later changes the caller makes to the array are
        /// visible here.
        /// </summary>
        string[] mailRecipients;
        public string[] MailRecipients
        {
            get
            {
                return mailRecipients;
            }
            set
            {
                mailRecipients = value;
            }
        }
    }


    public class ReportDefinition
    {
        private string reportPath;
        /// <summary>
        /// Complete Path string for selected report
        /// </summary>
        public string ReportPath
        {
            get { return reportPath; }
            set { reportPath = value; }
        }
        private string reportName;
        /// <summary>
        /// String for the report name, will be used as string for Document Title in report
        /// </summary>
        public string ReportName
        {
            get { return reportName; }
            set { reportName = value; }
        }

        /// <summary>
        /// Returns ReportName as is, which is null until it is set.
        /// </summary>
        public override string ToString()
        {
            return this.ReportName;
        }
    }
}
