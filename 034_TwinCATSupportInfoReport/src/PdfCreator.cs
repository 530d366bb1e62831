/*
 * Builds a support report as a MigraDoc document and renders it to a PDF file. The constructor
 * creates the document, applies page and style settings, and puts the product name in the primary
 * header of one section. Each AddTable overload, AddList and AddText then appends to that same
 * section, so the order of calls is the order of content in the PDF. Tables share one look:
 * setTableAcc formatting, a zero-height first row, a gray heading row, and addTextRow for
 * label/value rows. CreatePDF renders everything added so far and writes it to a fixed file name
 * in the given directory.
 */
using System;
using System.IO;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Shapes;
using MigraDocCore.DocumentObjectModel.Tables;
using MigraDocCore.DocumentObjectModel.Fields;
using MigraDocCore.Rendering;
using TwinCAT.SupportInfoReport.Definition;
using System.Reflection;
using System.Collections.Generic;
using System.Drawing.Text;

namespace TwinCAT.SupportInfoReport {

    /// <summary>
    /// A class for pdf creation.
    /// </summary>
    internal class PdfCreator {
        /// <summary>
        /// The one document all content goes into; created in the constructor and rendered by
        /// CreatePDF.
        /// </summary>
        private Document document;
        /// <summary>
        /// Every paragraph and table is appended to this single section.
        /// </summary>
        private Section section;       
        /// <summary>
        /// Working references to the table, column, row and paragraph being built; each method
        /// overwrites them.
        /// </summary>
        private Table table;
        private Column column;
        private Row row;
        private Paragraph para;
       
        /// <summary>
        /// Creating an instance of PdfCreator.
        /// </summary>
        /// <param name="productName">Base of name and header.</param>
        internal PdfCreator(string productName) {
            document = new Document();

            document.Info.Title = "Privalix Support Info Report";
            document.Info.Subject = "Privalix Support Info Report - " + DateTime.Now.ToString();
            document.Info.Author = "Privalix Automation GmbH & Co. KG";

            // Colors are written to the PDF as RGB, including the heading shading that is defined
            // with FromCmyk.
            document.UseCmykColor = false;

            setDesign(document);

            // setDesign adds no section, so on a new document the else branch runs; either way all
            // later content lands in this one section.
            if (document.Sections.Count > 0) {
                section = document.Sections[0];
            } else {
                section = document.AddSection();
            }
            // The product name goes into the primary header, so it is printed at the top of the
            // section's pages.
            Paragraph header = section.Headers.Primary.AddParagraph(productName);
            header.Format.Font.Bold = true;
            header.Format.Font.Size = 12;
        }

        /// <summary>
        /// Sets page margins and the Normal, Header and Footer styles; paragraphs and tables
        /// without their own font inherit Normal's Arial 10 pt black.
        /// </summary>
        private void setDesign(Document document) {
            Style style;
            //Headers and Footers Distance from border
            document.DefaultPageSetup.HeaderDistance = "1cm";
            document.DefaultPageSetup.FooterDistance = "0.0cm";

            //distance from border to printed text
            document.DefaultPageSetup.TopMargin = "2cm";
            document.DefaultPageSetup.LeftMargin = "2cm";
            // The margins leave a 16 cm text width on the default A4 page (21 cm minus 2 cm minus
            // 3 cm), which is the total column width the tables use.
            document.DefaultPageSetup.RightMargin = "3cm";

            //default standard style
            style = document.Styles["Normal"];
            style.Font = new Font("Arial");
            style.Font.Color = Colors.Black;
            style.Font.Size = new Unit(10);
            style.ParagraphFormat.LineSpacing = "0.1cm";

            //Defines the format of the header section
            style = document.Styles["Header"];
            style.ParagraphFormat.AddTabStop("1cm", TabAlignment.Center);
            style.ParagraphFormat.SpaceAfter = "1cm";
            style.ParagraphFormat.Alignment = ParagraphAlignment.Left;

            style = document.Styles["Footer"];
            style.ParagraphFormat.AddTabStop("5.25cm", TabAlignment.Center);
        }

        /// <summary>
        /// Adding Tables.
        /// </summary>
        /// <param name="writePerson">Data the user put in.</param>
        internal void AddTable(UserData writePerson) {
            // Contact table: 5 cm label column plus 11 cm value column fills the 16 cm text width.
            table = setTableAcc(section.AddTable());
            column = table.AddColumn("5cm");
            column = table.AddColumn("11cm");

            // Zero-height first row with no space before; it adds no visible height but is counted
            // in table.Rows.Count for SetEdge below.
            row = table.AddRow();
            row.Height = "0.0cm";
            row.Format.SpaceBefore = "0.0cm";

            row = table.AddRow();
            row.HeadingFormat = true;
            // The gray shading and vertical centering give every heading row in this class the
            // same look.
            row.Shading.Color = Color.FromCmyk(0, 0, 0, 27);
            row.Format.Font.Color = Colors.Black;
            row.Height = "0.425cm";
            row.VerticalAlignment = VerticalAlignment.Center;

            // Only the first cell gets the title; the second heading cell stays empty.
            row.Cells[0].AddParagraph("Contact Data");
            // addTextRow turns a null value into an empty cell, so each of these eight rows is
            // always added.
            addTextRow(table, "Firstname", writePerson.Name);
            addTextRow(table, "Lastname", writePerson.Lastname);
            addTextRow(table, "Company", writePerson.Company);
            addTextRow(table, "Country", writePerson.Country);
            addTextRow(table, "City", writePerson.City);
            addTextRow(table, "Street", writePerson.Street);
            addTextRow(table, "Phone", writePerson.Phone);
            addTextRow(table, "e-Mail", writePerson.Mail);

            // Draws thin gray horizontal lines across both columns for every row present now; it
            // must follow the last addTextRow, because rows added later would get no lines.
            table.SetEdge(0, 0, 2, table.Rows.Count, Edge.Horizontal, BorderStyle.Single, 0.2, Colors.Gray);

        }

        /// <summary>
        /// Adding Tables.
        /// </summary>
        /// <param name="systemType">If it´s a local or a remote system.</param>
        /// <param name="sysSpec">The System Specsifications for the headers.</param>
        internal void AddTable(string systemType, SystemSpec sysSpec) {
      
            // Builds the system table, then appends separate tables for the motherboard, each RAM
            // module and each memory entry.
            table = setTableAcc(section.AddTable());
            column = table.AddColumn("5cm");
            column = table.AddColumn("11cm");

            row = table.AddRow();
            row.Height = "0.0cm";
            row.Format.SpaceBefore = "0.0cm";

            row = table.AddRow();
            row.HeadingFormat = true;
            row.Shading.Color = Color.FromCmyk(0, 0, 0, 27);
            row.Format.Font.Color = Colors.Black;
            row.Height = "0.425cm";
            row.VerticalAlignment = VerticalAlignment.Center;

            row.Cells[0].AddParagraph(systemType);

            // string.CompareTo compares culture-sensitively; only a match adds the device name and
            // NetId rows, while any other text just becomes the heading.
            if (systemType.CompareTo("Remote System Specification") == 0) {
                addTextRow(table, "Device Name", sysSpec.Name);
                addTextRow(table, "NetId", sysSpec.AmsNetId.ToString());
            }

            // These rows are skipped only for null, so an empty string still produces a row with
            // an empty value.
            if (sysSpec.TcVersion != null) {
                addTextRow(table, "TwinCAT Version", sysSpec.TcVersion);
            }
            if (sysSpec.WindowsVersion != null) {
                addTextRow(table, "OS Version", sysSpec.WindowsVersion);
            }
            // The image and OS fields are skipped when null or empty, unlike the fields above.
            if (sysSpec.OSInformation != null) {
                if (!(String.IsNullOrEmpty(sysSpec.OSInformation.ImageDevice))) {
                    addTextRow(table, "Device", sysSpec.OSInformation.ImageDevice);
                }
                if (!(String.IsNullOrEmpty(sysSpec.OSInformation.ImageVersion))) {
                    addTextRow(table, "Image Version", sysSpec.OSInformation.ImageVersion);
                }
                if (!(String.IsNullOrEmpty(sysSpec.OSInformation.ImageLevel))) {
                    addTextRow(table, "Image Level", sysSpec.OSInformation.ImageLevel);
                }
                if (!(String.IsNullOrEmpty(sysSpec.OSInformation.OsName))) {
                    addTextRow(table, "OS Name", sysSpec.OSInformation.OsName);
                }
                if (!(String.IsNullOrEmpty(sysSpec.OSInformation.OsVersion))) {
                    addTextRow(table, "OS Version", sysSpec.OSInformation.OsVersion);
                }
            }
            if (sysSpec.BitArchitecture != null) {
                addTextRow(table, "Architecture", sysSpec.BitArchitecture);
            }
            if (sysSpec.CPUSpeci.Name != null) {
                addTextRow(table, "CPU", sysSpec.CPUSpeci.Name);
            }
            // Admin "0" adds no row, "1" adds "P" and any other non-null value adds "O";
            // addTextRow shows these as a symbol or as True/False, so "1" without Wingdings 2
            // installed prints "True".
            if (sysSpec.Admin != null) { 
                if(sysSpec.Admin.CompareTo("0")!= 0){
                    if (sysSpec.Admin.CompareTo("1") == 0) {
                        addTextRow(table, "Is Administrator", "P");
                    } else {
                        addTextRow(table, "Is Administrator", "O");
                    }
                }
            }

            // Lines are set before the follow-up tables are added, so they apply only to this
            // table.
            table.SetEdge(0, 0, 2, table.Rows.Count, Edge.Horizontal, BorderStyle.Single, 0.2, Colors.Gray);
            
            //create Table for Motherboard/RAM/Memory if there is data available
            if (sysSpec.MotherboardInfo != null && sysSpec.MotherboardInfo.Name != null) {
                InfoTableMember[] mbs = new InfoTableMember[2];
                mbs[0] = new InfoTableMember() { RowValues = new string[] { "Name", sysSpec.MotherboardInfo.Name } };
                mbs[1] = new InfoTableMember() { RowValues = new string[] { "Manufacturer", sysSpec.MotherboardInfo.Manufacturer } };

                this.AddTable("Motherboard", new string[] { "", "Values" }, mbs);
            }
            // Each RAM module gets its own table; i+1 numbers the titles from 1, e.g. "RAM - 1",
            // "RAM - 2". An empty list adds no table.
            for (int i = 0; i < sysSpec.RamList.Count; i++) {
                InfoTableMember[] ram = new InfoTableMember[3];
                ram[0] = new InfoTableMember() { RowValues = new string[] { "Manufacturer", sysSpec.RamList[i].Manufacturer } };
                ram[1] = new InfoTableMember() { RowValues = new string[] { "Size [MB]", sysSpec.RamList[i].Size.ToString() } };
                ram[2] = new InfoTableMember() { RowValues = new string[] { "Speed [MHz]", sysSpec.RamList[i].Speed.ToString() } };

                this.AddTable(String.Format("RAM - {0}", i+1), new string[] { "", "Values" }, ram);
            }
            // Same pattern for memory entries, titled "Memory - 1", "Memory - 2" and so on.
            for (int i = 0; i < sysSpec.MemoryList.Count; i++) {
                InfoTableMember[] mem = new InfoTableMember[3];
                mem[0] = new InfoTableMember() { RowValues = new string[] { "Device ID", sysSpec.MemoryList[i].DeviceID } };
                mem[1] = new InfoTableMember() { RowValues = new string[] { "Size [MB]", sysSpec.MemoryList[i].Size.ToString() } };
                mem[2] = new InfoTableMember() { RowValues = new string[] { "FreeSpace [MB]", sysSpec.MemoryList[i].FreeSpace.ToString() } };

                this.AddTable(String.Format("Memory - {0}", i+1), new string[] { "", "Values" }, mem);
            }

        }

        /// <summary>
        /// Writes the names and versions of the Assemblies into the pdf.
        /// </summary>
        /// <param name="errorInfo">List of loaded Assemblies.</param>
        internal void AddTable(List<Assembly> errorInfo) {
            // Line break for spacing, then a bold 12 pt headline that is also a bookmark named
            // after the same text.
            para = section.AddParagraph();
            para.AddLineBreak();
            para.Format.Font.Bold = true;
            para.Format.Font.Size = 12;
            string headline = "Modules Currently Loaded";
            para.AddBookmark(headline);
            para.AddText(headline);
            table = setTableAcc(section.AddTable());
            // 9 cm plus 7 cm again totals the 16 cm text width.
            column = table.AddColumn("9cm");
            column = table.AddColumn("7cm");

            row.Height = "0.0cm";
            row.Format.SpaceBefore = "0.0cm";

            // Zero-height first row, as in the other tables.
            row = table.AddRow();
            row.Height = "0.0cm";
            row.Format.SpaceBefore = "0.0cm";

            row = table.AddRow();
            row.HeadingFormat = true;
            row.Shading.Color = Color.FromCmyk(0, 0, 0, 27);
            row.Format.Font.Color = Colors.Black;
            row.Height = "0.425cm";
            row.VerticalAlignment = VerticalAlignment.Center;

            // Unlike the other tables, both heading cells get a title.
            row.Cells[0].AddParagraph("Name");
            row.Cells[1].AddParagraph("Version");
            
            string[] module;
            foreach (Assembly i in errorInfo) {
                module = i.FullName.Split(new char[] { ',', '=' });
                addTextRow(table, module[0], module[2]);
            }

            table.SetEdge(0, 0, 2, table.Rows.Count, Edge.Horizontal, BorderStyle.Single, 0.2, Colors.Gray);
        }

        /// <summary>
        /// Writes the Attachmentlist and Behaviour in the pdf.
        /// </summary>
        /// <param name="errorInfo">The error information.</param>
        internal void AddTable(ReportData errorInfo) {
            // Report content table with the same 5 cm plus 11 cm layout as the contact table.
            table = setTableAcc(section.AddTable());
            column = table.AddColumn("5cm");
            column = table.AddColumn("11cm");

            row = table.AddRow();
            row.Height = "0.0cm";
            row.Format.SpaceBefore = "0.0cm";

            row = table.AddRow();
            row.HeadingFormat = true;
            row.Shading.Color = Color.FromCmyk(0, 0, 0, 27);
            row.Format.Font.Color = Colors.Black;
            row.Height = "0.425cm";
            row.VerticalAlignment = VerticalAlignment.Center;

            row.Cells[0].AddParagraph("Report Content");
            addTextRow(table, "Behaviour", errorInfo.Behaviour);

            // One row per attachment; Path.GetFileName keeps only the part after the last
            // directory separator of each entry's ToString(), e.g. "C:\logs\a.txt" becomes
            // "a.txt".
            foreach (AttachedFile attachement in errorInfo.AttachmentList) {
                addTextRow(table, "Attachment", Path.GetFileName(attachement.ToString()));
            }

            // Entries from InternList get the label "File" so they can be told apart from user
            // attachments.
            foreach (AttachedFile attachement in errorInfo.InternList) {
                addTextRow(table, "File", Path.GetFileName(attachement.ToString()));
            }

            table.SetEdge(0, 0, 2, table.Rows.Count, Edge.Horizontal, BorderStyle.Single, 0.2, Colors.Gray);

        }

        /// <summary>
        /// Adding Tables.
        /// </summary>
        /// <param name="header">How the table should be named.</param>
        /// <param name="columnsHeader">Columns for the tables.</param>
        /// <param name="tableMember">Where the values put in.</param>
        internal void AddTable(string header, string[] columnsHeader, InfoTableMember[] tableMember) {
            // A line break always comes before the table; the bold bookmarked headline is added
            // only for a non-empty header.
            para = section.AddParagraph();
            para.AddLineBreak();
            if (!(String.IsNullOrEmpty(header))){
                para.Format.Font.Bold = true;
                para.Format.Font.Size = 12;
                para.AddBookmark(header);
                para.AddText(header);
            }
            table = setTableAcc(section.AddTable());

            // Total width in cm to split among the columns.
            float length = 16;
            // With no column headers no columns are added, and the loops below add no cells.
            if (columnsHeader.Length > 0) {
                if (columnsHeader.Length == 1) {
                    column = table.AddColumn(length + "cm");
                } else {

                    // First column is 9 cm when its header is longer than 20 characters, else 5
                    // cm; the rest is shared equally. Example: headers {"", "Values"} give 5 cm
                    // and 11 cm; three short headers give 5, 5.5 and 5.5 cm.
                    if (columnsHeader[0].Length > 20) {
                        column = table.AddColumn("9cm");
                        length -= 9;
                    } else {
                        column = table.AddColumn("5cm");
                        length -= 5;
                    }
                    for (int i = 1; i < columnsHeader.Length; i++) {
                        column = table.AddColumn((length / (columnsHeader.Length - 1)) + "cm");
                    }
                }
            }
            row = table.AddRow();
            row.Height = "0.0cm";
            row.Format.SpaceBefore = "0.0cm";

            row = table.AddRow();
            row.HeadingFormat = true;
            row.Shading.Color = Color.FromCmyk(0, 0, 0, 27);
            row.Format.Font.Color = Colors.Black;
            row.Height = "0.425cm";
            row.VerticalAlignment = VerticalAlignment.Center;
            for (int i = 0; i < columnsHeader.Length; i++) {
                row.Cells[i].AddParagraph(columnsHeader[i]);
            }

            // Each member supplies one value per column by index: RowValues needs at least
            // columnsHeader.Length entries, extra entries are ignored, and a null value leaves the
            // cell empty.
            for (int i = 0; i < tableMember.Length; i++) {
                Row valueRow = table.AddRow();
                valueRow.Height = "0.425cm";
                valueRow.VerticalAlignment = VerticalAlignment.Center;
                for (int j = 0; j < columnsHeader.Length; j++) {
                    String temp = tableMember[i].RowValues[j];
                    if (temp != null) {
                        valueRow.Cells[j].AddParagraph(temp);
                    }
                }
            }

            // Unlike the other overloads, the lines span however many columns were given.
            table.SetEdge(0, 0, columnsHeader.Length, table.Rows.Count, Edge.Horizontal, BorderStyle.Single, 0.2, Colors.Gray);
            
        }

        /// <summary>
        /// Adding Paragraphs.
        /// </summary>
        /// <param name="regionName">Headline.</param>
        /// <param name="strList">Text.</param>
        internal void AddList(string regionName, List<String> strList) {
            // A null-safe count check is not made, but an empty list adds nothing at all, not even
            // the heading.
            if (strList.Count >= 1) {
                // Heading and entries share one paragraph, separated only by the newline
                // characters in the text.
                para = section.AddParagraph();
                para.AddText("\n" + regionName);
                foreach (String i in strList) {
                    para.AddText("\n" + i);
                }
            }
        }

        /// <summary>
        /// Adding Paragraphs.
        /// </summary>
        /// <param name="regionName">Headline.</param>
        /// <param name="value">Text.</param>
        internal void AddText(string regionName, String value) {
            // Unlike AddList, a paragraph is always added, whatever the value.
            para = section.AddParagraph();
            para.AddText("\n" + regionName);
            para.AddFormattedText("\n" + value);
        }

        /// <summary>
        /// Saves pdf and deletes an old one if necessary.
        /// </summary>
        /// <param name="path">Target directory.</param>
        /// <returns>True if the saving process worked.</returns>
        internal bool CreatePDF(string path) {
            try {
                // The true argument asks the renderer for Unicode text output.
                PdfDocumentRenderer pdfRenderer = new PdfDocumentRenderer(true);

                pdfRenderer.Document = document;

                // Renders the document as built so far; content added after this call is only in
                // the PDF if CreatePDF runs again.
                pdfRenderer.RenderDocument();

                // The file name is joined with a backslash, so "C:\Temp" gives
                // "C:\Temp\SupportInfoReport.pdf"; an existing file of that name is deleted before
                // saving.
                if (File.Exists(path + @"\" + "SupportInfoReport.pdf")) {
                    File.Delete(path + @"\" + "SupportInfoReport.pdf");
                }

                pdfRenderer.Save(path + @"\" + "SupportInfoReport.pdf");

                return true;
            } catch (Exception) {
                return false;
            }
        }

        /// <summary>
        /// Applies the shared table formatting and returns the same table, so callers can wrap
        /// section.AddTable() directly.
        /// </summary>
        private Table setTableAcc(Table table) {
            table.Rows.LeftIndent = 0;
            table.Format.Font.Size = 10;
            // With zero cell padding, the 0.2 cm paragraph indent below is what keeps cell text
            // off the left edge.
            table.LeftPadding = 0;
            table.RightPadding = 0;
            table.Format.Alignment = ParagraphAlignment.Left;
            table.Format.LeftIndent = "0.2cm";
            table.Format.SpaceBefore = "0.0cm";
            table.Format.SpaceAfter = "0.0cm";
            table.Format.Font = new Font("Arial");
            return table;
        }

        /// <summary>
        /// Adds a two-cell label/value row; the table needs at least two columns, as all callers
        /// provide.
        /// </summary>
        private void addTextRow(Table table, String firstPara, String secPara){
            if (secPara == null) {
                secPara = "";
            }
            Row tempRow = table.AddRow();
            tempRow.Height = "0.425cm";
            tempRow.VerticalAlignment = VerticalAlignment.Center;

            tempRow.Cells[0].AddParagraph(firstPara);
            // "O" and "P" act as false/true flags: drawn in Wingdings 2 when that font is
            // installed, otherwise written as "False" or "True".
            if (secPara.CompareTo("O") == 0 || secPara.CompareTo("P") == 0) {
                // The installed system fonts are enumerated again for every flag row.
                List<System.Drawing.FontFamily> sff = new List<System.Drawing.FontFamily>(new InstalledFontCollection().Families);
                if (sff.Exists(e => e.Name == ("Wingdings 2"))) {
                    tempRow.Cells[1].Format.Font = new Font("Wingdings 2");
                    tempRow.Cells[1].AddParagraph(secPara);
                } else {
                    if (secPara.CompareTo("O") == 0) {
                        tempRow.Cells[1].AddParagraph("False");
                    } else {
                        tempRow.Cells[1].AddParagraph("True");
                    }
                }
            } else {
                tempRow.Cells[1].AddParagraph(secPara);
            }
        }
    }
}
