using System;
using System.Drawing;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.Control
{
	/// <summary>
	/// Stream of an image marker's pictures: the picture the marker shows at the current position.
	/// </summary>
	public class ImageVideoStreamVM : VideoStreamVM
	{
		private ImageMarker _observed;
		private Bitmap _Image;

		/// <summary>
		/// The picture of the marker at its current position.
		/// </summary>
		public Bitmap Image
		{
			get { return _Image; }
			private set
			{
				_Image = value;
				RaisePropertyChanged(nameof(Image));
			}
		}

		public override void ImageMarkerChanged()
		{
			if (_observed != null)
				_observed.UpdateImage -= ImageMarker_UpdateImage;
			_observed = ImageMarker;
			if (_observed != null)
				_observed.UpdateImage += ImageMarker_UpdateImage;
			Image = _observed?.GetCurrentImage();
			base.ImageMarkerChanged();
		}

		private void ImageMarker_UpdateImage(object sender, BitmapArgs e)
		{
			Image = _observed?.GetCurrentImage();
		}
	}
}
