using System.Diagnostics.CodeAnalysis;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated
{
    /// <summary>
    /// Arguments for Get Pricing
    /// </summary>
    [SuppressMessage("ReSharper", "PartialTypeWithSinglePart")]
    public sealed partial class GetPricing_Args : IRpcSerializable<GetPricing_Args>
    {
        /// <summary>
        /// Nullable and written without a null check; the reader returns whatever ReadString gives
        /// for an absent field, and GetPricing receives it unchanged.
        /// </summary>
        public string? Currency { get; set; }

        /// <summary>
        /// Serializer instance for this type
        /// </summary>
        public static IRpcSerializer<GetPricing_Args> Serializer { get; } = new GetPricing_ArgsSerializer();

        /// <summary>
        /// Serializer implementation for GetPricing_Args
        /// </summary>
        private sealed partial class GetPricing_ArgsSerializer : IRpcSerializer<GetPricing_Args>
        {
            /// <summary>
            /// Serialize GetPricing_Args to a buffer
            /// </summary>
            public RpcBuffer Serialize(GetPricing_Args value)
            {
                // Each call builds its own writer, so the shared static serializer keeps no state
                // between calls.
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                // Finish(1) declares one field slot, matching the single index 0 written below.
                return writer.Finish(1);
            }

            /// <summary>
            /// Write fields without finalizing (for nesting)
            /// </summary>
            public void WriteFields(FlatBufferWriter writer, GetPricing_Args value)
            {
                // Written unconditionally even when Currency is null, unlike the optional field in
                // CreateCheckout_Args.
                writer.WriteString(0, value.Currency);
            }

            /// <summary>
            /// Deserialize GetPricing_Args from a buffer
            /// </summary>
            public GetPricing_Args Deserialize(FlatBufferReader reader)
            {
                var result = new GetPricing_Args();
                // Index 0 must stay aligned with WriteFields.
                result.Currency = reader.ReadString(0);
                return result;
            }
        }
    }
}
