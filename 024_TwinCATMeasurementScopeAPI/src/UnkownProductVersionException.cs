namespace TwinCAT.Measurement.Scope.API;

using System;
using TwinCAT.Measurement.Scope.API.Properties;

/// <summary>
/// This Exception is thrown when no product license was found in the verion info.
/// </summary>
public class UnkownProductVersionException : Exception
{
    /// <summary>
    /// Creates a new instance of <see cref="UnkownProductVersionException"/>
    /// </summary>
    public UnkownProductVersionException() 
        : base(string.Format(Resource.UnkownProductVersionException_UnkownProductVersionException_It_is_not_possible_to_determine_a_product_level_for__0___Please_try_to_reinstall_and_try_again_, 
            Resource.UnkownProductVersionException_UnkownProductVersionException_TwinCAT_3_Scope))
    {}
}
