/*
 * Registers the images used by the project tree in the shared PictureCreatorSingleton instance,
 * each under a key that starts with "LC_". Each image is taken from a compiled resource, converted
 * to a BitmapSource and wrapped in a WriteableBitmap before it is added. Several keys do not match
 * their resource names. LC_TriggerReleaseInfo uses TriggerRelease, LC_AxisGroup uses AxisGroup1,
 * LC_Layer uses RefCurve and LC_NoEnd uses NoTime.
 */
using System.Windows.Media.Imaging;
using TwinCAT.Measurement.ControlBase;
using TwinCAT.Measurement.Scope.Control.Properties;

namespace TwinCAT.Measurement.Scope.Control
{
    internal static class ImageLoaderHelper
    {
        /// <summary>
        /// Takes no arguments and returns nothing; every registration is a side effect on the
        /// singleton. Any code that looks up one of these keys through PictureCreatorSingleton
        /// depends on this method having been called first.
        /// </summary>
        internal static void InitProjectTreeImages()
        {
            PictureCreatorSingleton.Instance.AddImage("LC_TriggerReleaseInfo", new WriteableBitmap(PictureCreatorSingleton.ToBitmapSource(Resources.TriggerRelease)));
            PictureCreatorSingleton.Instance.AddImage("LC_YTChart", new WriteableBitmap(PictureCreatorSingleton.ToBitmapSource(Resources.yt_chart_16)));
            PictureCreatorSingleton.Instance.AddImage("LC_XYChart", new WriteableBitmap(PictureCreatorSingleton.ToBitmapSource(Resources.xy_chart_16)));
            PictureCreatorSingleton.Instance.AddImage("LC_XYZChart", new WriteableBitmap(PictureCreatorSingleton.ToBitmapSource(Resources.XYZ)));
            PictureCreatorSingleton.Instance.AddImage("LC_ArrayBarChart", new WriteableBitmap(PictureCreatorSingleton.ToBitmapSource(Resources.array_bar_16)));
            PictureCreatorSingleton.Instance.AddImage("LC_BarChart", new WriteableBitmap(PictureCreatorSingleton.ToBitmapSource(Resources.SingleBar)));
            PictureCreatorSingleton.Instance.AddImage("LC_DigitalChart", new WriteableBitmap(PictureCreatorSingleton.ToBitmapSource(Resources.DigitalChart)));
            PictureCreatorSingleton.Instance.AddImage("LC_AxisGroup", new WriteableBitmap(PictureCreatorSingleton.ToBitmapSource(Resources.AxisGroup1)));
            PictureCreatorSingleton.Instance.AddImage("LC_CustomTime", new WriteableBitmap(PictureCreatorSingleton.ToBitmapSource(Resources.CustomTime)));
            PictureCreatorSingleton.Instance.AddImage("LC_GhostingData", new WriteableBitmap(PictureCreatorSingleton.ToBitmapSource(Resources.GhostingData)));
            PictureCreatorSingleton.Instance.AddImage("LC_Marker", new WriteableBitmap(PictureCreatorSingleton.ToBitmapSource(Resources.Marker)));
            PictureCreatorSingleton.Instance.AddImage("LC_TimeDelta", new WriteableBitmap(PictureCreatorSingleton.ToBitmapSource(Resources.TimeDelta)));
            PictureCreatorSingleton.Instance.AddImage("LC_TriggerGroup", new WriteableBitmap(PictureCreatorSingleton.ToBitmapSource(Resources.TriggerGroup)));
            PictureCreatorSingleton.Instance.AddImage("LC_Duration", new WriteableBitmap(PictureCreatorSingleton.ToBitmapSource(Resources.Duration)));
            PictureCreatorSingleton.Instance.AddImage("LC_Channel", new WriteableBitmap(PictureCreatorSingleton.ToBitmapSource(Resources.Channel)));
            // The layer key points at the reference curve image, so changing that resource also
            // changes how layers look in the tree.
            PictureCreatorSingleton.Instance.AddImage("LC_Layer", new WriteableBitmap(PictureCreatorSingleton.ToBitmapSource(Resources.RefCurve)));
            PictureCreatorSingleton.Instance.AddImage("LC_LayerDuration", new WriteableBitmap(PictureCreatorSingleton.ToBitmapSource(Resources.LayerDuration)));
            // Nodes with no end time are drawn with the NoTime resource.
            PictureCreatorSingleton.Instance.AddImage("LC_NoEnd", new WriteableBitmap(PictureCreatorSingleton.ToBitmapSource(Resources.NoTime)));
        }
    }
}
