/*
 * Builds a tree of export channels from either a measurement track or a recorded variable. Each
 * node records its type code, sample time, short and full names, and whether it is a struct, an
 * array with a length, or a string with an encoding. Each constructor sets the names first and
 * then calls an Init overload. Init classifies the source and recursively creates child channels,
 * passing this channel's full and short names so that children get dotted or indexed paths. Track
 * children are visited in TrackOrder, and the variables of a parentless multi-track are spliced
 * directly into their parent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using TwinCAT.Measurement.Export.Utilities;

namespace TwinCAT.Analytics.DataScout
{
    public class DataScoutChannel : IHierarchyChannel
    {
        /// <summary>
        /// Names join with a dot only when a parent exists, so parent "Main" and name "Pos" give
        /// "Main.Pos", while an empty parent gives "Pos". Init runs after the names are set because
        /// it passes _fullName and Name down to the children.
        /// </summary>
        public DataScoutChannel(BaseTrack track, ulong cycleTime, string parentName)
        {
            _sampleTime = cycleTime;
            _name = track.Name;
            _fullName = parentName + (string.IsNullOrEmpty(parentName) ? string.Empty : ".") + _name;

            Init(track);
        }

        public DataScoutChannel(Variable variable, ulong cycleTime, string parentName)
        {
            _typeCode = variable.DataType?.SystemType ?? 0;
            _sampleTime = cycleTime;
            _name = variable.ShortName;
            _fullName = parentName + (string.IsNullOrEmpty(parentName) ? string.Empty : ".") + _name;

            Init(variable, cycleTime);
        }

        /// <summary>
        /// Element channel: parentShortName "Values", parentName "Main.Values" and index 2 give
        /// Name "Values[2]" and FullName "Main.Values[2]". The element type is assigned after Init,
        /// so it replaces any type code that Init derived from the track.
        /// </summary>
        public DataScoutChannel(BaseTrack track, ulong cycleTime, string parentName, string parentShortName, int arrayIndex, System.TypeCode arrayType)
        {
            _sampleTime = cycleTime;
            _name = parentShortName + "[" + arrayIndex.ToString() + "]";
            _fullName = parentName + "[" + arrayIndex.ToString() + "]";

            Init(track);
            _typeCode = arrayType;
        }

        public DataScoutChannel(Variable variable, ulong cycleTime, string parentName, string parentShortName, int arrayIndex, System.TypeCode arrayType)
        {
            // Here the type is set before Init, so an ArrayVariable element's own data type
            // replaces arrayType.
            _typeCode = arrayType;
            _sampleTime = cycleTime;
            _name = parentShortName + "[" + arrayIndex.ToString() + "]";
            _fullName = parentName + "[" + arrayIndex.ToString() + "]";

            Init(variable, cycleTime);
        }

        void Init(Variable variable, ulong cycleTime)
        {
            if (variable is ContainerVariable)
            {
                var cVariable = variable as ContainerVariable;
                // A container counts as an array when it is flagged as one or when its data type
                // is anything other than the struct type. Only the exact struct type produces a
                // struct with named children.
                if (cVariable.IsArray || cVariable.DataType != TypeManager.Instance.GetStructType())
                {
                    _isArray = true;
                    _arrayLength = cVariable.SubVariables.Count;
                    int s = 0;
                    foreach (var subVariable in cVariable.SubVariables)
                    {
                        // Array children get indexed names and inherit this channel's _typeCode.
                        // In the non-element constructor that is the container's data type, or
                        // TypeCode.Empty when it has none.
                        var stp = new DataScoutChannel(subVariable, cycleTime, _fullName, Name, s, _typeCode);
                        _subChannels.Add(stp);
                        s++;
                    }
                }
                else
                {
                    _isStruct = true;
                    _structName = cVariable.StructName;
                    foreach (var subVariable in cVariable.SubVariables)
                    {
                        var stp = new DataScoutChannel(subVariable, cycleTime, _fullName);
                        _subChannels.Add(stp);
                    }
                }
            }
            else
            {
                if (variable is ArrayVariable)
                {
                    var arrayVariable = variable as ArrayVariable;

                    _typeCode = arrayVariable.DataType.SystemType;
                    _isArray = true;
                    _arrayLength = (int)arrayVariable.ArrayLength;
                }

                // The string length comes from the variable: UTF-8 for the string type and UTF-16
                // (Encoding.Unicode) for the wide string type. Other types leave StringTypeOptions
                // null.
                if (variable.DataType == TypeManager.Instance.GetStringType())
                {
                    _stringTypeOptions = new StringOptions(Encoding.UTF8, variable.StringLength);
                }
                else if (variable.DataType == TypeManager.Instance.GetWStringType())
                {
                    _stringTypeOptions = new StringOptions(Encoding.Unicode, variable.StringLength);
                }
            }
        }

        void Init(BaseTrack track)
        {
            if (track is ContainerTrack)
            {
                var cTrack = track as ContainerTrack;
                if (cTrack.ContainerType == ContainerTypes.Array)
                {
                    _isArray = true;
                    // When an array container has no element type, the type falls back to Object;
                    // the length counts sub-tracks.
                    _typeCode = cTrack.ArrayType?.SystemType ?? System.TypeCode.Object;
                    _arrayLength = cTrack.SubTracks.Count;
                }
                else
                {
                    _isStruct = true;
                    _structName = cTrack.StructName;
                }
            }
            else if (track is MultiTrack)
            {
                var mTrack = track as MultiTrack;

                // Parentless sets no flag, so this multi-track's variables become plain named
                // children. When such a track appears as a sub-track, the loop below splices its
                // variables into the parent instead.
                switch (mTrack.ExportAs)
                {
                    case MultiExport.Struct:
                        _isStruct = true;
                        _structName = mTrack.StructName;
                        break;
                    case MultiExport.Array:
                        _isArray = true;
                        _typeCode = mTrack.ExportArrayType?.SystemType ?? System.TypeCode.Object;
                        _arrayLength = mTrack.TrackVariables.Count;
                        break;
                    case MultiExport.Parentless:
                    default:
                        break;
                }


                // j numbers only this multi-track's variables; the sub-track loop below starts its
                // own counter at zero.
                int j = 0;
                foreach (var subVariable in mTrack.TrackVariables)
                {
                    if (_isArray)
                    {
                        var stp = new DataScoutChannel(subVariable, this.SampleTime, _fullName, Name, j, _typeCode);
                        _subChannels.Add(stp);
                    }
                    else
                    {
                        var stp = new DataScoutChannel(subVariable, this.SampleTime, _fullName);
                        _subChannels.Add(stp);
                    }
                    j++;
                }
            }
            else if (track is SingleTrack)
            {
                var sTrack = track as SingleTrack;
                _typeCode = sTrack.DataType.SystemType;

                if (sTrack.DataType == TypeManager.Instance.GetStringType())
                {
                    _stringTypeOptions = new StringOptions(Encoding.UTF8, sTrack.StringLength);
                }
                else if (sTrack.DataType == TypeManager.Instance.GetWStringType())
                {
                    _stringTypeOptions = new StringOptions(Encoding.Unicode, sTrack.StringLength);
                }
            }
            else if (track is ArrayTrack)
            {
                var sTrack = track as ArrayTrack;
                _typeCode = sTrack.BaseType.SystemType;
                _isArray = true;
                _arrayLength = (int)sTrack.ArrayLength;

                if (sTrack.IsImage)
                {
                    // This image marker is the only property this class creates, and GetProperty
                    // can find it by the name "Category".
                    _properties.Add(new SingleProperty<string>("Category", "SizeByteImage"));
                }

                if (sTrack.BaseType == TypeManager.Instance.GetStringType())
                {
                    _stringTypeOptions = new StringOptions(Encoding.UTF8, sTrack.StringLength);
                }
                else if (sTrack.BaseType == TypeManager.Instance.GetWStringType())
                {
                    _stringTypeOptions = new StringOptions(Encoding.Unicode, sTrack.StringLength);
                }
            }

            // i is the array index for the next child. For example, sub-tracks A, a parentless M
            // with three variables, and then B give A[0], M's variables [1], [2] and [3], and
            // B[4]. A parentless track with no variables consumes no index, because the decrement
            // and increment cancel.
            int i = 0;
            foreach (var subTrack in track.SubTracks.OrderBy(x => x.TrackOrder))
            {
                var mTrack = subTrack as MultiTrack;
                if (mTrack != null && mTrack.ExportAs == MultiExport.Parentless)
                {
                    if (_isArray)
                    {
                        foreach (var v in mTrack.TrackVariables)
                        {
                            // Each flattened variable takes the next index in turn; the decrement
                            // after the loop offsets the shared increment below.
                            var stp = new DataScoutChannel(v, this.SampleTime, _fullName, Name, i, _typeCode);
                            _subChannels.Add(stp);
                            i++;
                        }
                        i--;
                    }
                    else
                    {
                        foreach (var v in mTrack.TrackVariables)
                        {
                            var stp = new DataScoutChannel(v, this.SampleTime, _fullName);
                            _subChannels.Add(stp);
                        }
                    }
                }
                else
                {
                    if (_isArray)
                    {
                        var stp = new DataScoutChannel(subTrack, this.SampleTime, _fullName, Name, i, _typeCode);
                        _subChannels.Add(stp);
                    }
                    else
                    {
                        var stp = new DataScoutChannel(subTrack, this.SampleTime, _fullName);
                        _subChannels.Add(stp);
                    }
                }
                i++;

            }
        }

        List<IProperty> _properties = new List<IProperty>();
        public List<IProperty> GetProperties()
        {
            return _properties;
        }

        public bool GetProperty(string Name, out IProperty Property)
        {
            // Returns the first property whose name matches. When none matches, Property is null
            // and the result is false.
            Property = _properties.FirstOrDefault(x => x.Name == Name);
            return Property != null;
        }

        /// <summary>
        /// Stays Empty when no branch assigns it, as for struct containers.
        /// </summary>
        TypeCode _typeCode = TypeCode.Empty;
        public TypeCode TypeCode
        {
            get { return _typeCode; }
        }

        ulong _sampleTime = 0;
        public ulong SampleTime
        {
            get { return _sampleTime; }
        }

        string _name = String.Empty;
        public string Name
        {
            get { return _name; }
        }

        string _fullName = String.Empty;
        public string FullName
        {
            get { return _fullName; }
        }

        bool _isStruct = false;
        public bool IsStruct
        {
            get { return _isStruct; }
        }

        string _structName = String.Empty;
        public string StructName
        {
            get { return _structName; }
        }

        bool _isArray = false;
        public bool IsArray
        {
            get { return _isArray; }
        }

        int _arrayLength = 0;
        public int ArrayLength
        {
            get { return _arrayLength; }
        }

        /// <summary>
        /// Null unless the source is of the string or wide string type.
        /// </summary>
        StringOptions _stringTypeOptions = null;
        public StringOptions StringTypeOptions
        {
            get { return _stringTypeOptions; }
        }

        List<IHierarchyChannel> _subChannels = new List<IHierarchyChannel>();
        public ReadOnlyCollection<IHierarchyChannel> SubChannels
        {
            // Wraps the live child list without copying it, so callers see later additions but
            // cannot add children themselves.
            get { return _subChannels.AsReadOnly(); }
        }
    }
}
