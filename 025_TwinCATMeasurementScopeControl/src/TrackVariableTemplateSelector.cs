/*
 * Picks the display template for a track item. ContainerTemplate is chosen only for a DataTrackVM
 * whose Track is a ContainerTrack. Every other case, including null items and null tracks, gets
 * EmptyTemplate.
 */
namespace TwinCAT.Measurement.Scope.Control
{
    using System.Windows;
    using System.Windows.Controls;
    using TwinCAT.Analytics.DataScout;
    public class TrackVariableTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Both templates are set from outside. If one is left unset, its selection returns null.
        /// </summary>
        public DataTemplate ContainerTemplate { get; set; }
        public DataTemplate EmptyTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            DataTrackVM dataTrackVM = item as DataTrackVM;

            if (dataTrackVM != null && dataTrackVM.Track != null)
            {
                if (dataTrackVM.Track is ContainerTrack)
                {
                    return ContainerTemplate;
                }
                else
                {
                    return EmptyTemplate;
                }
            }
            else
            {
                return EmptyTemplate;
            }
        }
    }
}
