/*
 * Carries the outcome of a hosted import or export and converts it to and from a FlatBuffer table.
 * The conversion is done by a nested serializer exposed through the static Serializer property.
 */
using System.Collections.Generic;
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

public class HostedImportExportResultDto : IRpcSerializable<HostedImportExportResultDto>
{
    public bool Success { get; set; }
    public string Error { get; set; } = "";
    public string Path { get; set; } = "";
    public int Entities { get; set; }
    public IList<string> Warnings { get; set; } = new List<string>();

    /// <summary>
    /// One serializer instance is created once and shared by every caller.
    /// </summary>
    public static IRpcSerializer<HostedImportExportResultDto> Serializer { get; } =
        new HostedImportExportResultDtoSerializer();

    private sealed class HostedImportExportResultDtoSerializer : IRpcSerializer<HostedImportExportResultDto>
    {
        public RpcBuffer Serialize(HostedImportExportResultDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            return writer.Finish(5);
        }

        /// <summary>
        /// Slot numbers 0 to 4 must match the indices used in Deserialize; changing one side alone
        /// would misread fields.
        /// </summary>
        public void WriteFields(FlatBufferWriter writer, HostedImportExportResultDto value)
        {
            writer.WriteBool(0, value.Success);
            writer.WriteString(1, value.Error);
            writer.WriteString(2, value.Path);
            writer.WriteInt(3, value.Entities);
            writer.WriteStringVector(4, value.Warnings);
        }

        public HostedImportExportResultDto Deserialize(FlatBufferReader reader)
        {
            // A missing warnings vector becomes an empty list, so Warnings is not null after
            // reading.
            return new HostedImportExportResultDto
            {
                Success = reader.ReadBool(0),
                Error = reader.ReadString(1),
                Path = reader.ReadString(2),
                Entities = reader.ReadInt(3),
                Warnings = reader.ReadStringVector(4) ?? new List<string>(),
            };
        }
    }
}
