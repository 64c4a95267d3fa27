using System.Diagnostics.CodeAnalysis;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated
{
    /// <summary>
    /// Arguments for Create Checkout
    /// </summary>
    [SuppressMessage("ReSharper", "PartialTypeWithSinglePart")]
    public sealed partial class CreateCheckout_Args : IRpcSerializable<CreateCheckout_Args>
    {
        /// <summary>
        /// Plan and Interval are written without a null check, while ReferralCode is skipped when
        /// null.
        /// </summary>
        public string Plan { get; set; }
        public string Interval { get; set; }
        public string? ReferralCode { get; set; }

        /// <summary>
        /// Serializer instance for this type
        /// </summary>
        public static IRpcSerializer<CreateCheckout_Args> Serializer { get; } = new CreateCheckout_ArgsSerializer();

        /// <summary>
        /// Serializer implementation for CreateCheckout_Args
        /// </summary>
        private sealed partial class CreateCheckout_ArgsSerializer : IRpcSerializer<CreateCheckout_Args>
        {
            /// <summary>
            /// Serialize CreateCheckout_Args to a buffer
            /// </summary>
            public RpcBuffer Serialize(CreateCheckout_Args value)
            {
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                // Finish(3) reserves slots 0 to 2 even when the referral code is left out, so a
                // reader can still ask for index 2.
                return writer.Finish(3);
            }

            /// <summary>
            /// Write fields without finalizing (for nesting)
            /// </summary>
            public void WriteFields(FlatBufferWriter writer, CreateCheckout_Args value)
            {
                writer.WriteString(0, value.Plan);
                writer.WriteString(1, value.Interval);
                // A null referral code leaves slot 2 empty instead of writing a value, so on read
                // it comes back as the reader's absent-field result.
                if (value.ReferralCode != null)
                {
                    writer.WriteString(2, value.ReferralCode);
                }
            }

            /// <summary>
            /// Deserialize CreateCheckout_Args from a buffer
            /// </summary>
            public CreateCheckout_Args Deserialize(FlatBufferReader reader)
            {
                var result = new CreateCheckout_Args();
                // Indices 0, 1 and 2 are positional and must keep the same order as in
                // WriteFields; swapping any two swaps Plan and Interval on the wire.
                result.Plan = reader.ReadString(0);
                result.Interval = reader.ReadString(1);
                result.ReferralCode = reader.ReadString(2);
                return result;
            }
        }
    }
}
