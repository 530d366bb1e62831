using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using TwinCAT.SupportInfoReport;
using TwinCAT.SupportInfoReport.Definition;

namespace Examples.SupportInfo
{
    /// <summary>
    /// Shows the file's paragraphs meant for the dialog as the dialog does (text, list and grid
    /// paragraph controls) and prints what each control holds. The controls are WPF, which runs
    /// on Windows only; elsewhere the verb says so.
    /// </summary>
    public class ParagraphsVerb : IVerb
    {
        public string Name => "paragraphs";
        public string Usage => "<report.xml>  (the report paragraphs in the dialog; WPF, Windows only)";

        public int Run(string[] args)
        {
            var file = new ReportFile();
            file.Load(args[0]);
            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    foreach (var paragraph in file.Paragraphs.Where(p => p.ShowInDialog))
                        Show(paragraph);
                }
                catch (Exception e)
                {
                    error = e;
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (error == null)
                return 0;
            Console.WriteLine("the paragraph controls did not run: " + error.Message);
            return 3;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Show(InfoParagraph paragraph)
        {
            var margin = new Thickness(5);
            UCProgrammInfoParagraph control = paragraph is InfoText ? new UCTextParagraph(paragraph, margin)
                : paragraph is InfoList ? new UCListParagraph(paragraph, margin)
                : (UCProgrammInfoParagraph)new UCGridParagraph(paragraph, margin);
            Console.WriteLine(control.GetType().Name + ":");
            foreach (UIElement child in control.ParaControl.Children)
            {
                if (child is TextBlock text)
                    Console.WriteLine("  " + text.Text);
                else if (child is ListBox list)
                {
                    foreach (ListBoxItem item in list.Items)
                        Console.WriteLine("  - " + item.Content);
                }
                else if (child is DataGrid grid)
                {
                    foreach (DataGridColumn column in grid.Columns)
                        Console.Write("  " + column.Header);
                    Console.WriteLine();
                    foreach (string[] row in grid.ItemsSource)
                        Console.WriteLine("  " + string.Join(" | ", row));
                }
            }
        }
    }
}
