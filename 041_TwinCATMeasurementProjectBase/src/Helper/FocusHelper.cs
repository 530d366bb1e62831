using System;

namespace TwinCAT.Measurement.ProjectBase.Helper
{
    /// <summary>
    /// The member that a command asks the views to focus (select and show), e.g. a new comment.
    /// </summary>
    public class FocusEventArgs : EventArgs
    {
        public FocusEventArgs(MeasurementMemberBase member)
        {
            Member = member;
        }

        public MeasurementMemberBase Member { get; private set; }
    }

    /// <summary>
    /// Hands requests to focus a member on to the views that listen.
    /// </summary>
    public static class FocusHelper
    {
        public static event EventHandler<FocusEventArgs> FocusRequested;

        public static void RaiseFocus(object sender, MeasurementMemberBase member)
        {
            FocusRequested?.Invoke(sender, new FocusEventArgs(member));
        }
    }
}
