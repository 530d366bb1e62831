using System.Windows.Forms;

namespace TwinCAT.Scope2.Tools
{
    /// <summary>
    /// Window of the triggers still to come; the host shows it around the work that counts them.
    /// </summary>
    public class TriggerCountForm : Form
    {
        /// <summary>Counts the remaining triggers.</summary>
        public delegate uint WorkDelegate();
    }
}
