/*
 * Carries one decoded display frame, or an error in its place, to subscribers of the receive
 * group's data events. The data constructor records the group handle and the frame's start and end
 * times, and presizes an empty channel list. makeDataFrame in ReceiveSingleGroup then appends one
 * channel frame per block through SetFrame, in stream order. The error constructor sets only the
 * handle and code, leaving both times at 0 and ChannelFrames null, so ErrorCode should be checked
 * before the list is read.
 */
using System;
using System.Collections.Generic;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Scope2.ScopeClient
{
    public class FrameDataEventArgs : System.EventArgs
    {
        int groupHandle;

        long frameStartTime;

        long frameEndTime;

        List<IChannelFrame> channelFrames;

        ScopeServerErrorCode errorCode;


        internal FrameDataEventArgs(int groupHandle, long frameStartTime, long frameEndTime, int channelCount)
        {
            this.groupHandle = groupHandle;
            this.frameEndTime = frameEndTime;
            this.frameStartTime = frameStartTime;
            this.channelFrames = new List<IChannelFrame>(channelCount);
            this.errorCode = ScopeServerErrorCode.NoError;
        }
        internal FrameDataEventArgs(int groupHandle, ScopeServerErrorCode error)
        {
            this.errorCode = error;
            this.groupHandle = groupHandle;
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

        public List<IChannelFrame> ChannelFrames
        {
            get
            {
                return this.channelFrames;
            }
        }

        internal void SetFrame(int idx, IChannelFrame frame)
        {

            this.channelFrames.Add(frame);
        }

        public ScopeServerErrorCode ErrorCode
        {
            get { return errorCode; }
            set { errorCode = value; }
        }
    }
}
