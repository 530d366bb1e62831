using System;
using System.Collections.Generic;

namespace Privalix.TcDriveCommon.Systems
{
    /// <summary>
    /// Specific parameter collection, which is used to check the parameters of a block.
    /// </summary>
    public abstract class ParameterBlock : ParameterCollection
    {
        /// <summary>
        /// Abstract property to specifiy the name of the Parameter tag which will be created
        /// </summary>
        protected abstract string BaseTagName { get; }

        /// <summary>
        /// Abstract function to check if the parameters are in the specific range
        /// </summary>
        /// <param name="idx">The index of ParameterDefinition</param>
        protected abstract void checkParameter(uint idx);

        /// <summary>
        /// Private contructor. The user should use the constructor with ParameterDefinitions instead
        /// </summary>
        private ParameterBlock() { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ParameterDefinitions">Array of ParameterDefinitions</param>
        protected ParameterBlock(ParameterDefinition[] ParameterDefinitions)
            : base(ParameterDefinitions, (double[])null)
        {
            // Set the generic Tag name for a Parameter tag
            Name = BaseTagName;
            // Set the callback of the check function
            checkParamCbk = new ParameterCollection.ParameterCheck(checkParameter);
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="ParameterDefinitions">List of ParameterDefinitions</param>
        protected ParameterBlock(List<ParameterDefinition> ParameterDefinitions)
            : base(ParameterDefinitions.ToArray(), (double[])null)
        {
            // Set the generic Tag name for a Parameter tag
            Name = BaseTagName;
            // Set the callback of the check function
            checkParamCbk = new ParameterCollection.ParameterCheck(checkParameter);
        }

        /// <summary>
        /// Not supported function in childreens of ParameterBlock
        /// </summary>
        /// <param name="paramDef">The ParameterDefinition of the Parameter</param>
        /// <param name="value">The value of the parameter</param>
        public override void AddParameter(ParameterDefinition paramDef, double value) { throw new NotImplementedException(); }

        /// <summary>
        /// Not supported function in childreens of ParameterBlock
        /// </summary>
        /// <param name="paramDef">The ParameterDefinition of the Parameter</param>
        /// <param name="value">The string value of the parameter</param>
        public override void AddParameter(ParameterDefinition paramDef, string value) { throw new NotImplementedException(); }

        /// <summary>
        /// Not supported Property of the ParameterCheckCallback function in childreens of ParameterBlock
        /// </summary>
        public override ParameterCheck ParameterCheckCallback { set => throw new NotImplementedException(); }
    }
}
