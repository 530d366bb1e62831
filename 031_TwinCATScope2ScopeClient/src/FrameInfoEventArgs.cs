/*
 * Tells subscribers the time window of a frame without its data: a group handle plus start and end
 * times fixed at construction. ReceiveSingleGroup fills the start as the server's end time minus
 * the group's data frame time.
 */
using System;

namespace TwinCAT.Scope2.ScopeClient
{
    public class FrameInfoEventArgs : System.EventArgs
    {
        private int groupHandle;

        private long frameStartTime;

        private long frameEndTime;

        internal FrameInfoEventArgs(int groupHandle, long frameStartTime, long frameEndTime)
        {
            this.groupHandle = groupHandle;
            this.frameStartTime = frameStartTime;
            this.frameEndTime = frameEndTime;
        }

        public int GroupHandle
        {
            get
            {
                return this.groupHandle;
            }
        }

        public long FrameStartTime
        {
            get
            {
                return this.frameStartTime;
            }
        }

        public long FrameEndTime
        {
            get
            {
                return this.frameEndTime;
            }
        }


    }
}
