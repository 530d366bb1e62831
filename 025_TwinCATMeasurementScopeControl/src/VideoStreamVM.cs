using System.Windows;
using System.Windows.Controls;

using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Measurement.Scope.Control
{
	/// <summary>
	/// Base for the panel's stream view models; it holds the marker whose images are shown and
	/// raises change notification for it.
	/// </summary>
	public abstract class VideoStreamVM : ModelBase
	{
		private ImageMarker _ImageMarker;
		/// <summary>
		/// Gets or sets the imagemarker with images that should be displayed
		/// </summary>
		public ImageMarker ImageMarker
		{
			get { return _ImageMarker; }
			set
			{
				if (_ImageMarker != value)
				{
					_ImageMarker = value;
					// Virtual, so a derived stream can react to a new marker.
					ImageMarkerChanged();
				}
			}
		}
		/// <summary>
		/// Event raised whenever the signal ImageMarker changes
		/// </summary>
		public virtual void ImageMarkerChanged()
		{
			RaisePropertyChanged("ImageMarker");
		}
	}
}
