/*
 * Extends IDataScoutInput with two readers taking a TcIoTBinaryStreamSample, one returning object,
 * plus read-only ByteOffset and Size integers.
 */
using TwinCAT.Scope2.Communications;

using TwinCAT.IoT.Communication.Stream;

namespace TwinCAT.Analytics.DataScout
{
    public interface IDataScoutIoTFileInput : IDataScoutInput
    {                
        void ReadValue(TcIoTBinaryStreamSample sample);

        object ReadDataValue(TcIoTBinaryStreamSample sample);

        int ByteOffset { get; }

        int Size { get; }

    }
}
