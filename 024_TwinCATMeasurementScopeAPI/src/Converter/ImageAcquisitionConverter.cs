namespace TwinCAT.Measurement.Scope.API.Converter
{
    using System;
    using Model = Scope.API.Model;
    using Communications = Scope2.Communications;
    using ProjectBase = TwinCAT.Measurement.ProjectBase;

    public class ImageAcquisitionConverter : AcquisitionConverter
    {
        /// <summary>
        /// Shows all possible acquisitions for image type
        /// </summary>
        /// <param name="acq"></param>
        /// <returns></returns>
        protected override bool IsPossibleAcquisition(Model.Acquisition acq, ProjectBase.MeasurementMemberBase Member)
        {
            // Only acquisitions from the same namespace as the edited member are offered; Member
            // must not be null when acq is set.
            if (acq != null && acq.Namespace != Member.Namespace)
                return false;

            if (acq != null) // acq can be null if it is not connected yet
            {
                Model.Acquisition Acquisition = acq as Model.Acquisition;
                // Among those, only acquisitions with an image data type qualify.
                return Communications.DataTypeConverter.IsImage(Acquisition.DataType);
            }

            return false;
        }

    }
}
