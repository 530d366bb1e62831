/*
 * Stores a key string given at construction and implements IDisposable, so callers can wrap an
 * instance in a using block.
 */
using System;
using TwinCAT.Ads;

namespace CalreTra.TcDriveManagerLib
{
    public class DM2PerfermanceTracer : IDisposable
    {   
        private string key;

        /// <summary>
        /// The key is stored as given, with no check for null or empty.
        /// </summary>
        public DM2PerfermanceTracer (string key)
        {
            this.key = key;
        }
        ~ DM2PerfermanceTracer()
        {
        }

        public void Dispose()
        {
        }
    }
}
