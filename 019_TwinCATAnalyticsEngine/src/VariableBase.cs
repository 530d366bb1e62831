using System;
using System.Collections.Generic;
#if (NETCOREAPP)
using System.ComponentModel;
#endif
#if (NETCOREAPP)
using Measurement.ProjectBase;
#else
using TwinCAT.Measurement.ProjectBase;
#endif

namespace TwinCAT.Analytics.Engine
{
    /// <summary>
    /// Base class of a variable / channel / signal that may be linked eg. to visualization.
    /// </summary>
    public abstract class VariableBase : MeasurementMemberBase
    {
        #region Fields
        LinkMode _linkType;
        #endregion Fields

        #region Properties
        public LinkMode LinkType
        {
            get
            {
                return _linkType;
            }
        }

        public abstract long ByteSize { get; set; }

        public abstract String TypeName { get; set; }
        #endregion Properties

        #region Methods
        public abstract Object ReadValue();

        public abstract string Category { get; }

#if (NETCOREAPP)
        [Browsable(false)]
#endif
        public abstract IEnumerable<Object> ValuePreview { get; }
        #endregion Methods

        #region Constructors
        internal VariableBase(LinkMode linkType)
        {
            _linkType = linkType;
        }
        #endregion Constructors
    }
}
