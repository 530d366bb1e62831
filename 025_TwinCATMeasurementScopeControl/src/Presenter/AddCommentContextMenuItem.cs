/*
 * Context-menu entry that, when clicked, opens the comment window through the supplied callback.
 * It then adds a comment to the channel at the captured time, colours it like the channel, and
 * raises focus on it.
 */
namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    using System;
    using System.Windows.Forms;
    using TwinCAT.Measurement.ProjectBase.Helper;
    using TwinCAT.Measurement.Scope.API.Model;
    using TwinCAT.Scope2.Charting.ChartingBase;
    using TwinCAT.Scope2.Tools;

    internal class AddCommentContextMenuItem : ContextMenuItem
    {
        private readonly Channel channel;
        private readonly long timeValue;
        private readonly double yValue;
        private readonly Action openCommentWindow;

        public AddCommentContextMenuItem(Channel channel, long timeValue,
                                         double yValue, Action openCommentWindow)
        {
            Name = "Add Comment";
            ReferencedMethod = OnClicked;
            this.channel = channel;

            this.timeValue = timeValue;
            this.yValue = yValue;
            this.openCommentWindow = openCommentWindow;
        }

        private void OnClicked(object sender, EventArgs e)
        {
            openCommentWindow?.Invoke();

            // The title rounds the value to two decimals, so 3.14159 shows as 3.14; the
            // description keeps the full value and shows the time formatted as a date.
            var text = string.Format("'{0}' at {1}", channel.Name, Math.Round(yValue, 2));
            var description = string.Format("Date: {0}\nValue: {1}", TimeNDateConversions.DateToDMYHMSF(timeValue), yValue);

            var comment = channel.AddComment(text, description, timeValue, false);
            comment.DisplayColor = channel.DisplayColor;

            FocusHelper.RaiseFocus(this, comment);
        }
    }
}
