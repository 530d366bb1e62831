using System;

namespace TwinCAT.Measurement.Scope.API
{
    /// <summary>
    /// Event arguments for an image trigger.
    /// </summary>
    public class ImageTriggerReleaseArgs : EventArgs
    {
        /// <summary>
        /// The constructor of image trigger release args.
        /// </summary>
        /// <param name="PicPath">The path to the release image.</param>
        /// <param name="Timestamp">The related timestamp.</param>
        public ImageTriggerReleaseArgs(string PicPath, long Timestamp)
        {
            // Both properties keep public setters, so handlers can change them after construction.
            this.PicPath = PicPath;
            this.Timestamp = Timestamp;
        }

        /// <summary>
        /// Gets or sets the path to the release image.
        /// </summary>
        public string PicPath { get; set; }
        /// <summary>
        /// Gets or sets the related timestamp.
        /// </summary>
        public long Timestamp { get; set; }
    }

    /// <summary>
    /// Event arguments for a remote image trigger.
    /// </summary>
    public class RemoteImageTriggerReleaseArgs : ImageTriggerReleaseArgs
    {
        /// <summary>
        /// The constructor of remote image trigger release args.
        /// </summary>
        /// <param name="PicPath">The path to the release image.</param>
        /// <param name="Timestamp">The related timestamp.</param>
        public RemoteImageTriggerReleaseArgs(string PicPath, long Timestamp, uint singleGroupHandle) : base(PicPath, Timestamp)
        {
            // The handle is passed through as given and cannot be changed later.
            this.SingleGroupHandle = singleGroupHandle;
        }

        /// <summary>
        /// Handle that travels with a remote image trigger.
        /// </summary>
        public uint SingleGroupHandle
        {
            get; private set;
        }
    }
}
