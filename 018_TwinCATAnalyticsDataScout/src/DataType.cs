/*
 * Base for data type descriptors that pair an optional Scope2 type, a TypeCode and a name with a
 * Cast conversion. Subclasses fill _compatibleTypes through _setCompatibleTypes, and Compatible
 * then checks membership in that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;

namespace TwinCAT.Analytics.DataScout
{
    public abstract class DataType
    {
        protected List<DataType> _compatibleTypes;

        public abstract Scope2DataType? ScopeType { get; }
        public abstract TypeCode SystemType { get; }
        public abstract string Name { get; }

        protected abstract void _setCompatibleTypes();

        public abstract object Cast(object x);
        public virtual bool AdjustableSize => false;

        /// <summary>
        /// _setCompatibleTypes is not called here, so a subclass must fill _compatibleTypes before
        /// CompatibleTypes or Compatible is used.
        /// </summary>
        protected DataType()
        {
        }

        public IReadOnlyCollection<DataType> CompatibleTypes => _compatibleTypes.AsReadOnly();
        public virtual bool Compatible(DataType type)
        {
            if (_compatibleTypes.Contains(type))
                return true;
            return false;
        }
    }
}
