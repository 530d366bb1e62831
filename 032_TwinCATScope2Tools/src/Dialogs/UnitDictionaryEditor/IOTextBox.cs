namespace TwinCAT.Scope2.Tools.Dialogs.UnitDictionaryEditor
{
    /// <summary>
    /// The text box of the unit dictionary editor's input fields.
    /// </summary>
    public class IOTextBox : System.Windows.Controls.TextBox
    {
    }
}
