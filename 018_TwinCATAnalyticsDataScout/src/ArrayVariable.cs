using System;
using System.Collections.Generic;
using System.Linq;
using TwinCAT.Measurement.Scope.API;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Measurement.ProjectBase;

namespace TwinCAT.Analytics.DataScout
{
    /// <summary>
    /// Variable subtype defining an array
    /// </summary>
    public class ArrayVariable : Variable
    {
        uint _arrayLength;
        uint _arrayStartIndex;
        bool _isImage;
        ImageSize _imageInfo;

        public ArrayVariable()
        {

        }

        /// <summary>
        /// creates an ArrayVariable from a SymbolInfo
        /// </summary>
        /// <param name="name">a friendly name</param>
        /// <param name="symbol">symbol info</param>
        /// <param name="stringLength">string length if the the array is actually a string</param>
        public ArrayVariable(string name, SymbolInfo symbol, uint stringLength)
            : this()
        {
            this.Name = name;
            StringLength = stringLength;
            // The start offset is read straight from the symbol type, before the remaining array
            // info is parsed.
            ArrayStartIndex = (uint)symbol.TypeInfo.ArrayStartIndex;

            uint arrayLength;
            ImageSize iSize;
            bool isImage;
            DataType dType;
            // Length, image size, image flag and element data type all come from the symbol's
            // array type info.
            TrackEditorHelper.ParseArrayInfo(symbol, out arrayLength, out iSize, out isImage, out dType);
            this.DataType = dType;
            IsImage = isImage;
            ArrayLength = arrayLength;
            ImageInfo = iSize;
        }

        /// <summary>
        /// creates an ArrayVariable with defined info.
        /// </summary>
        /// <param name="name">a friendly name</param>
        /// <param name="arrayLength">total array length</param>
        /// <param name="arrayStartIndex">start index / offset of the symbol</param>
        /// <param name="baseType">basetype of the array</param>
        /// <param name="stringLength">if its a string array this is its length</param>
        public ArrayVariable(string name, uint arrayLength, uint arrayStartIndex, DataType baseType, uint stringLength)
        {
            this.Name = name;
            StringLength = stringLength;
            ArrayLength = arrayLength;
            ArrayStartIndex = arrayStartIndex;
            DataType = baseType;
            IsImage = false;
        }

        /// <summary>
        /// Copies only what the Variable base constructor takes over; length, start index and image
        /// info are filled in only if _SetCopy is applied afterwards.
        /// </summary>
        public ArrayVariable(Variable org)
            : base(org)
        {
        }

        /// <summary>
        /// controls total length of the array
        /// </summary>
        public uint ArrayLength
        {
            get { return _arrayLength; }
            set
            {
                if (this._arrayLength != value)
                {
                    this._arrayLength = value;
                }
            }
        }

        /// <summary>
        /// controls array start index
        /// </summary>
        public uint ArrayStartIndex
        {
            get { return _arrayStartIndex; }
            set
            {
                if (this._arrayStartIndex != value)
                {
                    this._arrayStartIndex = value;
                    // Only the start index raises a property change; setting length, image flag or
                    // image info is silent.
                    OnArrayStartIndexChanged();
                }
            }
        }
        void OnArrayStartIndexChanged()
        {
            RaisePropertyChanged("ArrayStartIndex", true);
        }

        /// <summary>
        /// indicates that this array is an image
        /// </summary>
        public bool IsImage
        {
            get { return _isImage; }
            protected set
            {
                if (this._isImage != value)
                {
                    this._isImage = value;
                }
            }
        }

        /// <summary>
        /// controls which info is stored on the image
        /// </summary>
        public ImageSize ImageInfo
        {
            get { return _imageInfo; }
            set
            {
                if (this._imageInfo != value)
                {
                    this._imageInfo = value;
                }
            }
        }

        /// <summary>
        /// creates a Variable instance represented by this ArrayVariable with specified references index
        /// </summary>
        /// <param name="index">the reference index</param>
        /// <returns>Variable instance</returns>
        public Variable CreateIndexVariable(int index)
        {
            // The name shows the offset index: with Name "a", ArrayStartIndex 1 and index 2 it
            // yields "a[3]". The result is a plain Variable carrying the element data type and
            // string length.
            return new Variable(String.Format("{0}[{1}]", this.Name, index + this.ArrayStartIndex), DataType, StringLength);
        }

        /// <summary>
        /// enumerates variables which can represent this arrays members
        /// </summary>
        /// <returns>an enuemrable containing Variable instances</returns>
        public IEnumerable<Variable> CreateIndexVariables()
        {
            // Yields ArrayLength variables, from the start index up to start index plus length
            // minus one; a length of 0 yields none. The sequence is lazy, so each enumeration
            // creates new Variable instances.
            for (int i = 0; i < ArrayLength; i++)
            {
                yield return CreateIndexVariable(i);
            }
        }

        /// <summary>
        /// compares the array with a given variable
        /// </summary>
        /// <param name="compare">Variable instance to compare to</param>
        /// <returns>boolean indicating if the variable are "short" equal</returns>
        public override bool EqualShort(Variable compare)
        {
            ArrayVariable o = compare as ArrayVariable;
            if (null != o)
            {
                // Equality needs an ArrayVariable on the other side plus the base check plus equal
                // length; start index and image info are not compared.
                if (base.EqualShort(compare))
                {
                    if (ArrayLength == o.ArrayLength)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// compares the array with a given variable
        /// </summary>
        /// <param name="compare">Variable instance to compare to</param>
        /// <returns>boolean indicating if the variable are "full" equal</returns>
        public override bool EqualFull(Variable compare)
        {
            ArrayVariable o = compare as ArrayVariable;
            if (null != o)
            {
                if (base.EqualFull(compare))
                {
                    if (ArrayLength == o.ArrayLength)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// compares the array with a given variable
        /// </summary>
        /// <param name="compare">Variable instance to compare to</param>
        /// <returns>boolean indicating if the variable are contains equality</returns>
        public override bool EqualContains(Variable compare)
        {
            ArrayVariable o = compare as ArrayVariable;
            if (null != o)
            {
                if (base.EqualContains(compare))
                {
                    if (ArrayLength == o.ArrayLength)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The cast selects the copy constructor taking a Variable.
        /// </summary>
        public override Variable CloneDisplayable()
        {
            return new ArrayVariable((Variable)this);
        }

        protected override void _SetCopy(MeasurementMemberBase org)
        {
            base._SetCopy(org);
            ArrayVariable o = org as ArrayVariable;
            if (null != o)
            {
                this.ArrayLength = o.ArrayLength;
                this.ArrayStartIndex = o.ArrayStartIndex;
                // IsImage has a protected setter, so image state can only be set here or in the
                // constructors.
                this.IsImage = o.IsImage;
                this.ImageInfo = o.ImageInfo;
            }
        }

    }
}
