using System.Diagnostics.CodeAnalysis;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated
{
    /// <summary>
    /// Arguments for Set Analytics Enabled
    /// </summary>
    [SuppressMessage("ReSharper", "PartialTypeWithSinglePart")]
    public sealed partial class SetAnalyticsEnabled_Args : IRpcSerializable<SetAnalyticsEnabled_Args>
    {
        /// <summary>
        /// Written as field 0 and read back from field 0; the index must match on both sides or the
        /// flag comes back as the reader's default.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Serializer instance for this type
        /// </summary>
        public static IRpcSerializer<SetAnalyticsEnabled_Args> Serializer { get; } = new SetAnalyticsEnabled_ArgsSerializer();

        /// <summary>
        /// Serializer implementation for SetAnalyticsEnabled_Args
        /// </summary>
        private sealed partial class SetAnalyticsEnabled_ArgsSerializer : IRpcSerializer<SetAnalyticsEnabled_Args>
        {
            /// <summary>
            /// Serialize SetAnalyticsEnabled_Args to a buffer
            /// </summary>
            public RpcBuffer Serialize(SetAnalyticsEnabled_Args value)
            {
                // A fresh writer per call, so one serializer instance can be shared through the
                // static Serializer property.
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                // The 1 passed to Finish is the field count and must stay equal to the number of
                // field slots written, here only index 0.
                return writer.Finish(1);
            }

            /// <summary>
            /// Write fields without finalizing (for nesting)
            /// </summary>
            public void WriteFields(FlatBufferWriter writer, SetAnalyticsEnabled_Args value)
            {
                // WriteFields does not finish the buffer, so a parent type can nest these fields
                // inside its own writer.
                writer.WriteBool(0, value.Enabled);
            }

            /// <summary>
            /// Deserialize SetAnalyticsEnabled_Args from a buffer
            /// </summary>
            public SetAnalyticsEnabled_Args Deserialize(FlatBufferReader reader)
            {
                var result = new SetAnalyticsEnabled_Args();
                // Field index 0 pairs with the index used in WriteFields.
                result.Enabled = reader.ReadBool(0);
                return result;
            }
        }
    }
}
