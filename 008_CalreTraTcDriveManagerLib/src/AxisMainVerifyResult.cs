namespace CalreTra.TcDriveManagerLib
{
    using CalreTra.TcDriveManagerLib.Culture;
    using System.Collections.Generic;

    /// <summary>
    /// The verification result for axismain 
    /// </summary>
    public class VerifyResult
    {
        /// <summary>
        /// ture for no error and warning
        /// </summary>
        public bool IsValid;


        /// <summary>
        /// if it`s not 0 then an error was detected
        /// </summary>
        public long ErrId = 0;


        /// <summary>
        /// the string message for ErrId
        /// </summary>
        public virtual string ErrMessage { get; set; }


        /// <summary>
        /// the warning message
        /// </summary>
        public virtual string WarningMessage { get; set; }

    }



    /// <summary>
    /// The verification result for axismain 
    /// </summary>
    public class AxisMainVerifyResult : VerifyResult
    {


        /// <summary>
        /// The input is null
        /// </summary>
        public static readonly long Err_InputIsNull = 1;


        /// <summary>
        /// The synchron motor model is not selected
        /// </summary>
        public static readonly long Err_SynMotorIsNull = 2;


        /// <summary>
        /// A lin motor with rot FB2 is not supported
        /// </summary>
        public static readonly long Err_LinSynWithRotFb2NotSupported = 3;


        /// <summary>
        /// the drive doesn`t support any of the selected posreso
        /// </summary>
        public static readonly long Err_DrvHasNoSupportedPosResos = 4;


        /// <summary>
        /// the drive doesn`t support the selected rot posreso
        /// </summary>
        public static readonly long Err_DrvHasNoRotPosResos = 5;


        /// <summary>
        /// modulo is on but not supported
        /// </summary>
        public static readonly long Err_ModuloIsButNotSupported = 6;


        /// <summary>
        /// Fb 2 is weighted but not selected
        /// </summary>
        public static readonly long Err_Fb2UsedInCtrlButHasNoWeight = 7;

        /// <summary>
        /// the drive doesn`t support the selected lin posreso
        /// </summary>
        public static readonly long Err_DrvHasNoLinPosResos = 8;


        /// <summary>
        /// the load object is null
        /// </summary>
        public static readonly long Err_LoadIsNull = 9;


        /// <summary>
        /// the application feed constant ratio unit must be in lin unit
        /// </summary>
        public static readonly long Err_LoadFeedConstantShouldBeInLinUnit = 10;


        /// <summary>
        /// The linear unit and value dict is emtpy
        /// </summary>
        public static readonly long Err_LinUnitValueDicIsEmpty = 11;


        /// <summary>
        /// the configured application feed constant ratio unit must be greater than 0
        /// </summary>
        public static readonly long Err_LoadFeedConstantLessOrIsZero = 12;

        /// <summary>
        /// The application feed constant ratio unit is not supported
        /// </summary>
        public static readonly long Err_LoadFeedConstantUnitNotSupported = 13;

        /// <summary>
        /// The default drive rotary position resolution is null
        /// </summary>
        public static readonly long Err_DefaultRotPosResoIsNull = 14;

        /// <summary>
        ///  The default drive linear position resolution is null
        /// </summary>
        public static readonly long Err_DefaultLinPosResoIsNull = 15;

        /// <summary>
        /// The enums for scaling index for nc position  is null
        /// </summary>
        public static readonly long Err_NcPosEnumInfosIsNull = 16;

        /// <summary>
        /// The enums for scaling index for ncPosPerSecond is null
        /// </summary>
        public static readonly long Err_NcPosPerSecondEnumInfosIsNull = 17;


        /// <summary>
        /// linear motor asynchron is not supportede
        /// </summary>
        public static readonly long Err_LinASyncMotorNotSupported = 18;

        /// <summary>
        /// modulo value is null
        /// </summary>
        public static readonly long Err_ModuloIsOnButValueIsNull = 19;


        /// <summary>
        /// modulo is not supported for the selected motor
        /// </summary>
        public static readonly long Err_ModuloIsNotSupportedForLinearMotor = 20;


        /// <summary>
        /// modulo is not supported for the selected motor
        /// </summary>
        public static readonly long Err_ModuloIsNotSupportedForSyncLinActor = 21;


        /// <summary>
        /// Each error id maps to exactly one localized message. Adding an Err_ constant without an
        /// entry here makes ErrMessage return an empty string for it, and a duplicate key would
        /// throw when the type is first used.
        /// </summary>
        private static Dictionary<long, string> errIdMessageDic = new Dictionary<long, string>()
        {

            { Err_InputIsNull, Strings.The_input_is_null }, 

            { Err_SynMotorIsNull, Strings.Synchronous_motor_model_is_not },

            { Err_LinSynWithRotFb2NotSupported,Strings.A_linear_synchronous_motor_wit  },

            { Err_DrvHasNoSupportedPosResos, Strings.The_drive_supported_position_r },

            { Err_DrvHasNoRotPosResos, Strings.The_resolution_for_rotary_feed},

            { Err_ModuloIsButNotSupported, Strings.The_Modulo_funtion_is_not_supp},

            { Err_Fb2UsedInCtrlButHasNoWeight, Strings.If_the_output_of_Feedback_2_to },

            { Err_DrvHasNoLinPosResos, Strings.The_resolution_for_linear_feed },

            { Err_LoadIsNull, Strings.The_load_configuration_is_not_ },

            { Err_LoadFeedConstantShouldBeInLinUnit, Strings.The_application_feed_constant_ },

            { Err_LinUnitValueDicIsEmpty , Strings.The_linear_unit_and_value_dict},

            { Err_LoadFeedConstantLessOrIsZero, Strings.The_configured_application_fee},

            { Err_LoadFeedConstantUnitNotSupported, Strings.The_application_feed_constant__1},

            { Err_DefaultRotPosResoIsNull,  Strings.The_default_drive_rotary_posit},

            { Err_DefaultLinPosResoIsNull,  Strings.The_default_drive_linear_posit},

            { Err_NcPosEnumInfosIsNull,  Strings.The_enums_for_scaling_index_fo},

            { Err_NcPosPerSecondEnumInfosIsNull,  Strings.The_enums_for_scaling_index_fo_1},

            { Err_LinASyncMotorNotSupported,  Strings.Linear_asynchron_motor_is_not_ },

            { Err_ModuloIsOnButValueIsNull,  Strings.Modulo_is_on_but_no_modulo_value },

            { Err_ModuloIsNotSupportedForLinearMotor,  Strings.The_Modulo_funtion_is_not_supp_1},

            { Err_ModuloIsNotSupportedForSyncLinActor,  Strings.The_Modulo_funtion_is_not_supp_2},



        };

        /// <summary>
        /// the string message for ErrId
        /// </summary>
        public override string ErrMessage
        {
            // The message comes only from ErrId, so it follows any change to ErrId and is looked
            // up in the current Strings culture on each read.
            get
            {
                
                // ErrId 0 has no entry, so a result without an error yields an empty string rather
                // than null; ids not in the dictionary do the same.
                if(!errIdMessageDic.ContainsKey(ErrId))
                {
                    return string.Empty;
                }
                else
                {
                    return errIdMessageDic[ErrId];


                }
            }

            // Writes are ignored on purpose. A message cannot be set apart from its id, so
            // assigning ErrMessage on this type has no effect.
            set
            {
                
            }

        }



    }
}
