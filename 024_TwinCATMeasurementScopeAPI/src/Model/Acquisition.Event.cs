/*
 * Refreshes the channel description on the client channel whenever an attached
 * saved-external-information member changes its file path.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
    public partial class Acquisition
    {

        private void Sei_ExternalFilePathChanged(object sender, System.EventArgs e)
        {
            var scc = this.scopeClientChannel;
            if (scc != null)
            {
                scc.CorrectDescription(this.Description);
            }
        }
    }
}
