/*
 * Describes a named, typed measurement variable whose DataType is written to XML and read back
 * through TrackEditorHelper instead of the base handling. Every comparison method first requires
 * an equal DataType, then matches names exactly, by their TrimToPattern form, or by suffix.
 * Cloning builds a fresh instance of the runtime type and fills it through _SetCopy, so subclasses
 * that override _SetCopy get their own fields copied.
 */
using System;
using System.Linq;
using System.Xml;

using TwinCAT.Measurement.ProjectBase;
using TwinCAT.Scope2.Tools;

namespace TwinCAT.Analytics.DataScout
{
    public class Variable : MeasurementMemberContainerBase
    {
        /// <summary>
        /// Made by the default constructor, which sets up the collections that _SetCopy fills (the
        /// copy constructors leave them to it).
        /// </summary>
        public override object Clone()
        {
            // Passing true lets Activator use a non-public parameterless constructor too, and
            // GetType keeps the clone's runtime type equal to the source's.
            var copy = (Variable)Activator.CreateInstance(GetType(), true);
            copy._SetCopy(this);
            return copy;
        }

        /// <summary>
        /// Assigned only by the constructors, the protected setter, XML reading and _SetCopy.
        /// </summary>
        private DataType _dataType;

        private UInt32 _stringLength;

        public Variable()
        {
        }

        public Variable(string name, DataType dataType) :
            this(name, dataType, 0)
        {
            
        }

        /// <summary>
        /// Chains to this() first, so the default setup runs before the fields are assigned.
        /// </summary>
        public Variable(string name, DataType dataType, UInt32 stringLength) :
            this()
        {
            _dataType = dataType;
            Name = name;
            _stringLength = stringLength;
        }

        /// <summary>
        /// Assigns neither _dataType nor _stringLength itself.
        /// </summary>
        public Variable(Variable org) :
            base(org)
        {
        }

        /// <summary>
        /// WriteProperty and ReadXmlProperty intercept this property name and route it through
        /// TrackEditorHelper.
        /// </summary>
        [MeasurementSerializable]
        public DataType DataType
        {
            get { return _dataType; }

            protected set { _dataType = value; }
        }

        public UInt32 StringLength
        {
            get { return _stringLength; }
            protected set { _stringLength = value; }
        }

        /// <summary>
        /// Null when Name is null; otherwise whatever TrimToPattern yields for pattern "." and
        /// count 1.
        /// </summary>
        public string ShortName
        {
            get
            {
                if (Name != null)
                {
                    return StringWorker.TrimToPattern(Name, ".", 1); 
                }
                return null;
            }
        }

        /// <summary>
        /// True only when the types match and both names give the same TrimToPattern result;
        /// compare must be non-null.
        /// </summary>
        public virtual bool EqualShort(Variable compare)
        {
            if (DataType == compare.DataType)
            {
                string shortCompare =
                    StringWorker.TrimToPattern(compare.Name, ".", 1);
                if (StringWorker.TrimToPattern(Name, ".", 1) == shortCompare)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Exact match: same DataType and identical Name strings, compared ordinally by ==.
        /// </summary>
        public virtual bool EqualFull(Variable compare)
        {
            if ((DataType == compare.DataType) &&
                (Name == compare.Name))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Direction matters: this "b.x" matches compare "a.b.x" but not the reverse, and "x" also
        /// matches "ax", because the suffix is not bound to a dot.
        /// </summary>
        public virtual bool EqualContains(Variable compare)
        {
            if ((DataType == compare.DataType) &&
                (compare.Name.EndsWith(Name)))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// If the plain suffix test fails, it is retried on copies of both names passed through
        /// CheckNameValidity; only those local copies go by ref, so Name stays as it is.
        /// </summary>
        public virtual bool SimilarContains(Variable compare)
        {
            if (DataType == compare.DataType)
            {
                if (compare.Name.EndsWith(Name))
                {
                    return true;
                }

                else
                {
                    string testName = compare.Name;
                    TrackEditorHelper.CheckNameValidity(ref testName);
                    string myName = Name;
                    TrackEditorHelper.CheckNameValidity(ref myName);

                    if (testName.EndsWith(myName))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Mirrors SimilarContains with the roles swapped, so this name must end with compare's,
        /// and it returns this on a match or null otherwise.
        /// </summary>
        public virtual Variable FindSimilar(Variable compare)
        {
            if (DataType == compare.DataType)
            {
                if (Name.EndsWith(compare.Name))
                {
                    return this;
                }

                else
                {
                    string testName = compare.Name;
                    TrackEditorHelper.CheckNameValidity(ref testName);
                    string myName = Name;
                    TrackEditorHelper.CheckNameValidity(ref myName);

                    if (myName.EndsWith(testName))
                    {
                        return this;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Null-safe on DataType; true only for SystemType TypeCode.String.
        /// </summary>
        public virtual bool ContainsString()
        {
            return ((DataType != null) && DataType.SystemType == TypeCode.String);
        }

        /// <summary>
        /// Unlike Clone, this returns a DisplayVariable rather than an instance of the same runtime
        /// type.
        /// </summary>
        public virtual Variable CloneDisplayable()
        {
            return new DisplayVariable(this);
        }
        #region Implementation

        //--------------inhereted from member container-----------
        protected override void OnNameChanged()
        {
            base.OnNameChanged();
            // ShortName derives from Name and has no field of its own, so listeners must be told
            // that it changed too.
            RaisePropertyChanged("ShortName", true);
        }

        protected override void WriteProperty(string name, Type type, object val, XmlWriter writer)
        {
            if (name == "DataType")
            {
                TrackEditorHelper.WriteDataTypeXml(name, DataType, writer);
            }
            else
                base.WriteProperty(name, type, val, writer);
        }

        protected override void ReadXmlProperty(XmlReader reader, System.Reflection.PropertyInfo pInfo, string name)
        {
            // Pairs with WriteProperty: the helper reads DataType, and the value is stored in the
            // field directly, bypassing the protected setter.
            if (name == "DataType")
                _dataType = TrackEditorHelper.ReadDataTypeXml(name, reader);

            else
                base.ReadXmlProperty(reader, pInfo, name);
        }

        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);

            // Only a Variable source copies these fields; any other member type gets just the base
            // copy.
            Variable variableCopy = org as Variable;
            if (variableCopy != null)
            {
                _dataType = variableCopy.DataType;
                Name = variableCopy.Name;
                _stringLength = variableCopy.StringLength;
            }
        }


        #endregion
    }
}
