/*
 * Dialog that shows a server certificate's common name, thumbprint and validity dates, each placed
 * as given into its text box by the four-string constructor.
 */
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace TwinCAT.Measurement.Scope.Control
{
    internal partial class CertDetailsWindow : Form
    {
        public CertDetailsWindow()
        {
            InitializeComponent();    
        }

        public CertDetailsWindow(string commonName, string thumbprint, string validFrom, string validTo)
        {
            InitializeComponent();
            this.textBoxCommonName.Text = commonName;
            // Puts the caret at the start with nothing selected, so the name is not shown
            // highlighted.
            this.textBoxCommonName.Select(0, 0);
            this.textBoxThumbprint.Text = thumbprint;
            this.textBoxValidFrom.Text = validFrom;
            this.textBoxValidTo.Text = validTo;
        }
    }
}
