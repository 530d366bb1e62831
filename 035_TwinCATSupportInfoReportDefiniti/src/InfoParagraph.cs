/*
 * Title and PDF and dialog visibility flags shared by every report paragraph.
 */
namespace TwinCAT.SupportInfoReport.Definition
{
    public abstract class InfoParagraph
    {
        public string Title { get; set; }
        public bool ShowInPdf { get; set; }
        public bool ShowInDialog { get; set; }
    }
}
