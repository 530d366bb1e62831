/*
 * Guards a private lock that callers acquire with a timed attempt and release from the same
 * thread.
 */
namespace TwinCAT.Measurement.Scope.API.Model
{
    internal class ExternalCommandMonitor
    {
        private object _lockObject = new object();
        internal bool Enter(int timeout)
        {
            return System.Threading.Monitor.TryEnter(this._lockObject, timeout);
        }

        internal void Exit()
        {
            // Skips the release when this thread holds no lock, so a stray Exit call does not
            // throw.
            if (System.Threading.Monitor.IsEntered(this._lockObject))
            {
                System.Threading.Monitor.Exit(this._lockObject);
            }
        }
    }
}
