using System.Diagnostics.CodeAnalysis;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc.Generated
{
    /// <summary>
    /// Arguments for Open In Browser
    /// </summary>
    [SuppressMessage("ReSharper", "PartialTypeWithSinglePart")]
    public sealed partial class OpenInBrowser_Args : IRpcSerializable<OpenInBrowser_Args>
    {
        /// <summary>
        /// Nullable and written as-is; OpenInBrowser receives null if the caller omits it.
        /// </summary>
        public string? Url { get; set; }

        /// <summary>
        /// Serializer instance for this type
        /// </summary>
        public static IRpcSerializer<OpenInBrowser_Args> Serializer { get; } = new OpenInBrowser_ArgsSerializer();

        /// <summary>
        /// Serializer implementation for OpenInBrowser_Args
        /// </summary>
        private sealed partial class OpenInBrowser_ArgsSerializer : IRpcSerializer<OpenInBrowser_Args>
        {
            /// <summary>
            /// Serialize OpenInBrowser_Args to a buffer
            /// </summary>
            public RpcBuffer Serialize(OpenInBrowser_Args value)
            {
                // A new writer per call keeps the shared static serializer free of state.
                var writer = new FlatBufferWriter();
                WriteFields(writer, value);
                // One field slot, matching index 0 below.
                return writer.Finish(1);
            }

            /// <summary>
            /// Write fields without finalizing (for nesting)
            /// </summary>
            public void WriteFields(FlatBufferWriter writer, OpenInBrowser_Args value)
            {
                // Written unconditionally, including null.
                writer.WriteString(0, value.Url);
            }

            /// <summary>
            /// Deserialize OpenInBrowser_Args from a buffer
            /// </summary>
            public OpenInBrowser_Args Deserialize(FlatBufferReader reader)
            {
                var result = new OpenInBrowser_Args();
                // Must read the same index 0 that WriteFields writes.
                result.Url = reader.ReadString(0);
                return result;
            }
        }
    }
}
