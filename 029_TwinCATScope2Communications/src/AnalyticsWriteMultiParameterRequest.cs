using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// This class serializes a request to write multiple parameter values.
    /// </summary>
    public class AnalyticsWriteMultiParameterRequest {

        /// <summary>
        /// ParameterNames of the Parameter for which the new value(s) apply.
        /// ParametersNames need to be unique.
        /// </summary>
        public ReadOnlyCollection<string> ParameterNames { get; private set; }
        /// <summary>
        /// Value(s) which are set for the parameters.
        /// </summary>
        public ReadOnlyCollection<string> Values { get; private set; }

        /// <summary>
        /// Creates a WriteMultiParameterRequest using a single Value
        /// </summary>
        /// <param name="ParameterNames">The ParametersNames of the parameter to be changed.</param>
        /// <param name="Value">They value that should be set.</param>
        public AnalyticsWriteMultiParameterRequest(List<string> ParameterNames, string Value) {
            this.ParameterNames = ParameterNames.AsReadOnly();
            // A single value is stored as a one-element list, so Values.Count can differ from
            // ParameterNames.Count.
            this.Values = new List<string> { Value }.AsReadOnly();
        }

        /// <summary>
        /// Creates a WriteMultiParameterRequest using a List of Values
        /// </summary>
        /// <param name="ParameterNames">The ParametersNames of the parameters to be changed.</param>
        /// <param name="Values">The new values</param>
        public AnalyticsWriteMultiParameterRequest(List<string> ParameterNames, List<string> Values) {
            this.ParameterNames = ParameterNames.AsReadOnly();
            this.Values = Values.AsReadOnly();
        }

        /// <summary>
        /// Creates a WriteMultiParameterRequest using the serialized bytes of a request.
        /// </summary>
        /// <param name="data"></param>
        public AnalyticsWriteMultiParameterRequest(byte[] data) {
            using (var memoryStream = new System.IO.MemoryStream(data)) {
                using (var reader = new System.IO.BinaryReader(memoryStream, System.Text.Encoding.UTF8)) {
                    // One shared length prefix covers both lists, names first and values second.
                    int length = reader.ReadInt32();
                    long endPosition = reader.BaseStream.Position + length;
                    this.ParameterNames = reader.ReadStringList(endPosition).AsReadOnly();
                    // Both reads use the same endPosition, so the name list must stop at its own
                    // boundary for the values to be read.
                    this.Values = reader.ReadStringList(endPosition).AsReadOnly();
                }
            }
        }


        /// <summary>
        /// Serializes itself into an AdsStream
        /// </summary>
        /// <returns></returns>
        public TwinCAT.Ads.AdsStream ToAdsStream() {
            var byteParameterNames = ParameterNames.ToByteArrayList(System.Text.Encoding.UTF8);
            var byteValues = Values.ToByteArrayList(System.Text.Encoding.UTF8);

            // Example: names needing 20 bytes and values needing 12 give a prefix of 32 and a
            // stream of 36 bytes.
            int length = byteParameterNames.GetWriteLength() + byteValues.GetWriteLength();

            TwinCAT.Ads.AdsStream stream = new Ads.AdsStream(length + 4);
            using (System.IO.BinaryWriter writer = new System.IO.BinaryWriter(stream, System.Text.Encoding.UTF8, true)) {
                // The order prefix, names, values must match the byte constructor, which reads in
                // that order.
                writer.Write(length);
                writer.Write(byteParameterNames);
                writer.Write(byteValues);
            }

            return stream;
        }

    }
}
