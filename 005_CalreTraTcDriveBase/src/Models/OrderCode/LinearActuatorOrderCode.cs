using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Privalix.TcDriveCommon.Culture;
using Privalix.TcDriveCommon.Collections;
using Privalix.TcDriveCommon.Systems;

namespace CalreTra.TcDriveBase.Models.OrderCode
{
    /// <summary>
    /// Special OrderCode for LinearActuators: 
    /// OrderCodes have two optional brake properties but in functional models
    /// only one variable for them. Usually the brake is in carriage, then the
    /// first property is usefull and beside that case every other case the second 
    /// property is usefull. If both properties exist, there are brakes possible, and
    /// both cannot not be set at same time.
    /// So if there is a HoldingBrake in carriage, it yields a selection to hold brake or not. If
    /// there are only the second option, then the first must be the hold brake option, so the selection
    /// is the same.
    /// </summary>
    public class LinearActuatorOrderCode : OrderCode
    {
        /// <summary>
        /// The single brake selection that fills the wildcard; both brake properties of the code
        /// map onto this one variable.
        /// </summary>
        private static readonly EnumParameterDefinition BrakeOptionConvection;

        private static Dictionary2Way<string, char> BrakeOptionConvectionChar;

        /// <summary>
        /// Contains the index of the position, with wildcard 'x' in the general order code.
        /// </summary>
        private int brakeOptionIdx = -1;

        /// <summary>
        /// With no 'x' or no possible brake there are no parameters, and brakeOptionIdx stays -1.
        /// </summary>
        internal LinearActuatorOrderCode(string orderCode, bool mayHaveBrake, LinearActuatorAddDataModel mod = null) :
            base(CreateParameterDefinition(orderCode, mayHaveBrake), orderCode, mod)
        {
            if (NrOfParameters > 0)
            {
                //remember index of wildcard, later it will be replaced by the setting
                brakeOptionIdx = orderCode.IndexOf('x');
            }
        }

        internal LinearActuatorOrderCode(LinearActuatorAddDataModel mod) : this(mod.GeneralOrderCode, mod.BrakePossible, mod)
        {
        }
        /// <summary>
        /// Builds a fresh code from the same article model and copies the one selection across, so
        /// the copy shares no parameter state.
        /// </summary>
        private LinearActuatorOrderCode(LinearActuatorOrderCode orderCode) : this(orderCode.LinearActuatorArticleMod)
        {
            //copy all current data
            if (orderCode.NrOfParameters > 0)
            {
                base.SetIntParameter(0, orderCode.GetIntParameter(0));
            }
        }

        /// <summary>
        /// An internal casted access to the current article model wich is stored in this base class
        /// </summary>
        internal LinearActuatorAddDataModel LinearActuatorArticleMod
        {
            get { return this.ArticleModel as LinearActuatorAddDataModel; }
        }

        static LinearActuatorOrderCode()
        {
            var brakeValues = new Dictionary<string, string>()
            {
                   {"NotDefined", CultureHelperBasic.Inst.GetInvariantCulture("NotDefined")},
                   {"NoBrake",    CultureHelperBasic.Inst.GetInvariantCulture("NoBrake")},
                   {"HoldingBrake", CultureHelperBasic.Inst.GetInvariantCulture("HoldingBrake")},
            };
            BrakeOptionConvection = new EnumParameterDefinition(BrakeOptionName,
                CultureHelperBasic.Inst.GetInvariantCulture(BrakeOptionName), brakeValues.Values.ToList(), "", "", null, brakeValues);

            // Brake option texts mapped to code characters; "NotDefined" keeps the 'x' in the
            // generated string.
            BrakeOptionConvectionChar =
            new Dictionary2Way<string, char>()
            {
               {brakeValues["NotDefined"], 'x'},
               {brakeValues["NoBrake"], '0'},
               {brakeValues["HoldingBrake"], '1'},
            };
        }

        /// <summary>
        /// Contruct a general LinearActuatorOrder Code and build the user-changeable parameters, 
        /// that may depend on the given order code. 
        /// </summary>
        private static ParameterDefinition[] CreateParameterDefinition(string orderCode, bool mayHaveBrake)
        {
            //an order code may not have any parameters
            if (!orderCode.Contains('x') || !mayHaveBrake)
            {
                return new ParameterDefinition[0];
            }

            //there is at least one parameter, to eventually add holding brake 
            return new ParameterDefinition[] { BrakeOptionConvection };
        }

        /// <summary>
        /// Creating the general OrderCode()
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder(this.GeneralOrderCode);

            if (brakeOptionIdx > 0)
            {
                // Writes the character for the current selection; an unset selection restores the
                // 'x'.
                sb[brakeOptionIdx] = BrakeOptionConvectionChar[GetTextParameter(BrakeOptionName)];
            }

            return sb.ToString();
        }

        protected override string AdditionalDescriptionUnparsed(System.Globalization.CultureInfo cult = null)
        {
            cult = CultureHelperBase.CheckCulture(cult);
            var sb = new StringBuilder();
            // Value 0 is "NotDefined" and adds nothing to the description.
            if (brakeOptionIdx > 0 && GetIntParameter(BrakeOptionName) != 0)
            {
                sb.Append(", ")
                .Append(CultureHelperBasic.Inst.GetInvariantStringInCulture(GetTextParameter(BrakeOptionName), cult));
            }

            return sb.ToString();
        }

        protected override void checkParameter(uint idx)
        {
            //no OrderCode-members in this general case  
        }

        /// <summary>
        /// To suppress the brakeoptionname parameter, dont write the first parameter in the fictive variable '0'
        /// </summary>
        public override bool ParameterIsSet(Int32 idx)
        {
            // Index 0 is always reported as set, so the brake option is never treated as a missing
            // selection.
            if (idx == 0)
                return true; 

            return base.ParameterIsSet(idx); 
        }

        /// <summary>
        /// If the order code has some brake properies...
        /// </summary>
        public bool HasBrakeProperty
        {
            get
            {
                // Any found wildcard counts here, including index 0, even though ToString and the
                // description write only when the index is above 0.
                return brakeOptionIdx >= 0;
            }
        }


        /// <summary>
        /// The meaning of a selected brake.  
        /// </summary>
        public bool? BrakeIsSelected
        {
            get
            {
                if (this.HasBrakeProperty)
                {
                    int retInt = GetIntParameter(BrakeOptionName);
                    // Values 3 and 4 are handled although the shown definition has only three
                    // values; 0 is "NotDefined" and gives null.
                    switch (retInt)
                    {
                        case 0:  // Number has no parameter
                            return null; 
                        case 1: //no brake = no holding brake 
                        case 3: //option = no brake but selectable
                            return false; 
                        case 2: //holding brake = holding brake
                        case 4: //option = holding brake but selectable
                            return true;
                    }
                }

                // false is not really right, but a default value in the negative cases...
                return false;
            }
        }
    }
}
