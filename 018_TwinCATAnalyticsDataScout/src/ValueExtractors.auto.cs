/*
 * Fixed-capacity buffer that fills in insertion order and is read back by position through the
 * indexer.
 */
using System.Numerics;
using System.Runtime.CompilerServices;

namespace TwinCAT.Analytics.DataScout
{
    sealed class ValueCache<T>
    {
        private readonly uint _Size;
        private readonly T[] _Values;
        private uint _InsertCount;

        public ValueCache(uint size)
        {
            _Size = size;
            _Values = new T[size];
        }

        /// <summary>
        /// Returns true once the buffer is full; with size 2 the first insert gives false, the
        /// second true, and a third is dropped and gives true.
        /// </summary>
        public bool Insert(T value)
        {
            if (_InsertCount == _Size)
                return true;

            _Values[_InsertCount++] = value;
            return _InsertCount == _Size;
        }

        public T this[int key] => _Values[key];
    }
}
