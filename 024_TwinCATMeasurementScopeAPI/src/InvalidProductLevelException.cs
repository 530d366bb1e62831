namespace TwinCAT.Measurement.Scope.API;

using System;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Scope2.Communications;

/// <summary>
/// The exception is thrown, when a feature is denied.
/// </summary>
public class InvalidProductLevelException : Exception
{
    /// <summary>
    /// Creates a new instance of <see cref="InvalidProductLevelException"/>
    /// </summary>
    public InvalidProductLevelException(Scope2ProductLevel actual, Scope2ProductLevel requiered, string requestedFeature) 
        :this(actual.ToString(), requiered.ToString(), requestedFeature)
    {}
    /// <summary>
    /// Creates a new instance of <see cref="InvalidProductLevelException"/>
    /// </summary>
    public InvalidProductLevelException(string actual, string requiered, string requestedFeature) 
        : base(string.Format(Resource.InvalidProductLevelException_InvalidProductLevelException_A_feature_is_denied____0____A_level_of___1___is_required__current_level_is___2____Activate_a_TE130X_license_in_the_current_TwinCAT_project_, requestedFeature, requiered, actual))
    {
            // The string form of the product levels is kept, so the enum overload and the string
            // overload expose the same properties. Note that the resource message takes the
            // feature, the required level and the current level in that order.
            this.CurrentLicense = actual;
            this.RequieredLicense = requiered;
            this.Feature = requestedFeature;
    }
        /// <summary>
        /// The current license
        /// </summary>
    public string CurrentLicense { get; private set; }
        /// <summary>
        /// The requiered license to complete the requested task
        /// </summary>
    public string RequieredLicense { get; private set; }
        /// <summary>
        /// Describes the denied/restricted feature
        /// </summary>
    public string Feature { get; private set; }
}
