/*
 * Renders a table paragraph as a disabled DataGrid under the title added by the base class. Each
 * header creates one text column bound by index into the row's RowValues, so column h shows
 * RowValues[h] for every member.
 */
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Controls;
using TwinCAT.SupportInfoReport.Definition;
using System.Windows;
using System.Windows.Media.Animation;

namespace TwinCAT.SupportInfoReport
{
    internal class UCGridParagraph : UCProgrammInfoParagraph
    {
        /// <summary>
        /// The "as" cast yields null when the paragraph is not an InfoTable, so the constructor
        /// needs an InfoTable.
        /// </summary>
        public InfoTable TableParagraph
        {
            get { return this.Paragraph as InfoTable; }
            set { Paragraph = value; }
        }
         public UCGridParagraph(InfoParagraph paragraph, Thickness newMargin)
             : base(paragraph, newMargin, "UCProgrammInfoParagraph")
        {
            var dataGrid = new DataGrid();
            dataGrid.IsEnabled = false; //(InfoTable renders header row again - don't ask me why ....!)
            // unterdrückt automatische Spaltengenerierung 
            dataGrid.AutoGenerateColumns = false;

            for(int h=0;h<TableParagraph.Header.Length;h++)
            {
                var dataGridTextColumn=new DataGridTextColumn();
                dataGridTextColumn.Header = TableParagraph.Header[h];
                // An index path like "[1]" reads element 1 of each row item, matching the second
                // header.
                dataGridTextColumn.Binding = new Binding("["+h+"]");
                dataGrid.Columns.Add(dataGridTextColumn);
            }
           
            List<object> itemsSource = new List<object>();
            foreach (var member in TableParagraph.Member)
            {
                itemsSource.Add(member.RowValues);
            }

            dataGrid.ItemsSource = itemsSource;
            ParaControl.Children.Add(dataGrid);
        }
    }
}
