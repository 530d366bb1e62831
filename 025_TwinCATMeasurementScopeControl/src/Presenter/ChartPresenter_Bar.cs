/*
 * Shared base for bar-style chart presenters. It keeps image markers held by the chart's own
 * marker containers wired to their image updates and clears images when such markers go. It leaves
 * X axes unchanged after panning. On rescale, it sets MinMaxGrowOnly on index axes oriented along
 * X.
 */
using System;
using System.Linq;
using TwinCAT.Measurement.ControlBaseModels;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Scope2.Communications;
using CD = TwinCAT.Scope2.Charting.ChartingBase;
using TwinCAT.Measurement.ProjectBase;
using ScaleModes = TwinCAT.Scope2.Charting.ChartingBase.ScaleModes;

namespace TwinCAT.Measurement.Scope.Control.Presenter
{
    internal abstract class ChartPresenter_Bar : ChartPresenter
    {
        #region Constructor

        public ChartPresenter_Bar(GraphicLibrary GraphicLib, Action<Exception> DXMemoryError) : base(GraphicLib, DXMemoryError)
        {
        }

        #endregion

        #region overrides

        protected override void Markercontainer_MemberContentChanged(object sender, ContentChangedArgs<MeasurementMemberBase> e)
        {
            // An added image marker is wired only if one of the chart's marker containers holds it
            // directly. Its current image is pushed at once, and the using block disposes the
            // bitmap afterward. A null image is skipped.
            foreach (ImageMarker imageMarker in e.Added.OfType<ImageMarker>())
            {
                if (Chart.GetSubMember<MarkerContainer>().Any(x => x.Contains(imageMarker, false)))
                {
                    imageMarker.UpdateImage += ImageMarker_UpdateImage;
                    using (System.Drawing.Bitmap bmb = imageMarker.GetCurrentImage())
                    {
                        if (bmb != null)
                        {
                            UpdateImageMarkerImage(bmb);
                        }
                    }
                }

            }

            foreach (ImageMarker imageMarker in e.Removed.OfType<ImageMarker>())
            {
                
                // Removal detaches the update handler and clears the image in every axis group,
                // whichever container held the marker.
                imageMarker.UpdateImage -= ImageMarker_UpdateImage;
                foreach (AxisGroupPresenter axisGroupPresenter in axisGroups)
                {
                    axisGroupPresenter.ClearImage();
                }
            }
        }

        protected override void AddAxisGroup(AxisGroup ag)
        {
            base.AddAxisGroup(ag);            
        }

        /// <summary>
        /// Bar charts keep their X axes fixed when panning; ChartPresenter_ArrayBar replaces this
        /// with a shift.
        /// </summary>
        protected override void RefreshXAchesAfterPanning(ChartCanvasBase canvas, float relativeMoveX)
        {
            //do nothing
        }

        internal override void ReScale()
        {
            base.ReScale();

            // Applied after base.ReScale, and only to index axes oriented along X; Y-oriented
            // index axes and other axes keep their scale mode.
            foreach (AxisPresenter_IndexAxis indexAxisPresenter in axisGroups.SelectMany(x => x.AxisPresenter).OfType<AxisPresenter_IndexAxis>().Where(x => x.Axis.Orientation == TwinCAT.Measurement.Scope.API.AxisOrientation.X))
            {
                indexAxisPresenter.ChartingAxis.ScaleMode = ScaleModes.MinMaxGrowOnly;
            }
        }
        #endregion

    }
}
