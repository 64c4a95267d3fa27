/*
 * Carries a snapshot of camera, playback, skybox, fog and depth-of-field settings as 36 flat
 * properties for the RPC layer. The static Serializer exposes a private nested serializer.
 * Serialize creates a FlatBufferWriter, has WriteFields write each property under a fixed slot
 * index from 0 to 35, and finishes the buffer with 36. Deserialize reads the same slots back into
 * a new instance. The slot numbers form the wire contract, so the writer and reader must agree on
 * each slot's index and type.
 */
using MiviDex.Rpc;

namespace MiviDex.Web.Rpc;

public class CameraRenderSnapshotDto : IRpcSerializable<CameraRenderSnapshotDto>
{
    /// <summary>
    /// Position and rotation are sent as separate X/Y/Z floats in slots 0 through 5 rather than as
    /// vector types.
    /// </summary>
    public float CameraPositionX { get; set; }
    public float CameraPositionY { get; set; }
    public float CameraPositionZ { get; set; }
    public float CameraRotationX { get; set; }
    public float CameraRotationY { get; set; }
    public float CameraRotationZ { get; set; }
    public float FieldOfView { get; set; }
    public float NearClip { get; set; }
    public float FarClip { get; set; }
    public float PlaybackTime { get; set; }
    public float PlaybackSpeed { get; set; }
    public float NavGridOffset { get; set; }
    public float SkyboxRotation { get; set; }
    public float SkyboxOffset { get; set; }
    /// <summary>
    /// The depth fog group fills slots 14 to 21: the flag in 14, then start, end and intensity,
    /// then the colour split into R, G, B and A floats.
    /// </summary>
    public bool DepthFogEnabled { get; set; }
    public float DepthFogStart { get; set; }
    public float DepthFogEnd { get; set; }
    public float DepthFogIntensity { get; set; }
    public float DepthFogColorR { get; set; }
    public float DepthFogColorG { get; set; }
    public float DepthFogColorB { get; set; }
    public float DepthFogColorA { get; set; }
    /// <summary>
    /// The height fog group repeats the depth fog layout eight slots later, in slots 22 to 29.
    /// </summary>
    public bool HeightFogEnabled { get; set; }
    public float HeightFogStart { get; set; }
    public float HeightFogEnd { get; set; }
    public float HeightFogIntensity { get; set; }
    public float HeightFogColorR { get; set; }
    public float HeightFogColorG { get; set; }
    public float HeightFogColorB { get; set; }
    public float HeightFogColorA { get; set; }
    /// <summary>
    /// The depth-of-field group holds the last slots, 30 to 35, with its flag first.
    /// </summary>
    public bool DepthOfFieldEnabled { get; set; }
    public float DepthOfFieldCircle { get; set; }
    public float DepthOfFieldWidth { get; set; }
    public float DepthOfFieldNear { get; set; }
    public float DepthOfFieldMid { get; set; }
    public float DepthOfFieldFar { get; set; }

    /// <summary>
    /// A single serializer instance is created when the type initialises and is shared by every
    /// caller; the nested class keeps no fields of its own.
    /// </summary>
    public static IRpcSerializer<CameraRenderSnapshotDto> Serializer { get; } = new CameraRenderSnapshotDto__Serializer();

    /// <summary>
    /// The class is private, so callers reach it only through the Serializer property.
    /// </summary>
    private sealed class CameraRenderSnapshotDto__Serializer : IRpcSerializer<CameraRenderSnapshotDto>
    {
        public RpcBuffer Serialize(CameraRenderSnapshotDto value)
        {
            var writer = new FlatBufferWriter();
            WriteFields(writer, value);
            // 36 is one more than the highest slot index that WriteFields uses (35), which matches
            // the number of properties written.
            return writer.Finish(36);
        }

        /// <summary>
        /// WriteFields is public apart from Serialize so the same slots can be written into a
        /// writer supplied by the caller; Serialize is one such caller.
        /// </summary>
        public void WriteFields(FlatBufferWriter writer, CameraRenderSnapshotDto value)
        {
            writer.WriteFloat(0, value.CameraPositionX);
            writer.WriteFloat(1, value.CameraPositionY);
            writer.WriteFloat(2, value.CameraPositionZ);
            writer.WriteFloat(3, value.CameraRotationX);
            writer.WriteFloat(4, value.CameraRotationY);
            writer.WriteFloat(5, value.CameraRotationZ);
            writer.WriteFloat(6, value.FieldOfView);
            writer.WriteFloat(7, value.NearClip);
            writer.WriteFloat(8, value.FarClip);
            writer.WriteFloat(9, value.PlaybackTime);
            writer.WriteFloat(10, value.PlaybackSpeed);
            writer.WriteFloat(11, value.NavGridOffset);
            writer.WriteFloat(12, value.SkyboxRotation);
            writer.WriteFloat(13, value.SkyboxOffset);
            // Each boolean flag is written with WriteBool, so it must be read back with ReadBool
            // at the same index.
            writer.WriteBool(14, value.DepthFogEnabled);
            writer.WriteFloat(15, value.DepthFogStart);
            writer.WriteFloat(16, value.DepthFogEnd);
            writer.WriteFloat(17, value.DepthFogIntensity);
            writer.WriteFloat(18, value.DepthFogColorR);
            writer.WriteFloat(19, value.DepthFogColorG);
            writer.WriteFloat(20, value.DepthFogColorB);
            writer.WriteFloat(21, value.DepthFogColorA);
            writer.WriteBool(22, value.HeightFogEnabled);
            writer.WriteFloat(23, value.HeightFogStart);
            writer.WriteFloat(24, value.HeightFogEnd);
            writer.WriteFloat(25, value.HeightFogIntensity);
            writer.WriteFloat(26, value.HeightFogColorR);
            writer.WriteFloat(27, value.HeightFogColorG);
            writer.WriteFloat(28, value.HeightFogColorB);
            writer.WriteFloat(29, value.HeightFogColorA);
            writer.WriteBool(30, value.DepthOfFieldEnabled);
            writer.WriteFloat(31, value.DepthOfFieldCircle);
            writer.WriteFloat(32, value.DepthOfFieldWidth);
            writer.WriteFloat(33, value.DepthOfFieldNear);
            writer.WriteFloat(34, value.DepthOfFieldMid);
            writer.WriteFloat(35, value.DepthOfFieldFar);
        }

        /// <summary>
        /// Deserialize starts from a default-constructed instance and overwrites every property
        /// from the slot with the same index that WriteFields used.
        /// </summary>
        public CameraRenderSnapshotDto Deserialize(FlatBufferReader reader)
        {
            var value = new CameraRenderSnapshotDto();
            value.CameraPositionX = reader.ReadFloat(0);
            value.CameraPositionY = reader.ReadFloat(1);
            value.CameraPositionZ = reader.ReadFloat(2);
            value.CameraRotationX = reader.ReadFloat(3);
            value.CameraRotationY = reader.ReadFloat(4);
            value.CameraRotationZ = reader.ReadFloat(5);
            value.FieldOfView = reader.ReadFloat(6);
            value.NearClip = reader.ReadFloat(7);
            value.FarClip = reader.ReadFloat(8);
            value.PlaybackTime = reader.ReadFloat(9);
            value.PlaybackSpeed = reader.ReadFloat(10);
            value.NavGridOffset = reader.ReadFloat(11);
            value.SkyboxRotation = reader.ReadFloat(12);
            value.SkyboxOffset = reader.ReadFloat(13);
            // Slot 14 was written with WriteBool, so the matching read is ReadBool and not
            // ReadFloat.
            value.DepthFogEnabled = reader.ReadBool(14);
            value.DepthFogStart = reader.ReadFloat(15);
            value.DepthFogEnd = reader.ReadFloat(16);
            value.DepthFogIntensity = reader.ReadFloat(17);
            value.DepthFogColorR = reader.ReadFloat(18);
            value.DepthFogColorG = reader.ReadFloat(19);
            value.DepthFogColorB = reader.ReadFloat(20);
            value.DepthFogColorA = reader.ReadFloat(21);
            value.HeightFogEnabled = reader.ReadBool(22);
            value.HeightFogStart = reader.ReadFloat(23);
            value.HeightFogEnd = reader.ReadFloat(24);
            value.HeightFogIntensity = reader.ReadFloat(25);
            value.HeightFogColorR = reader.ReadFloat(26);
            value.HeightFogColorG = reader.ReadFloat(27);
            value.HeightFogColorB = reader.ReadFloat(28);
            value.HeightFogColorA = reader.ReadFloat(29);
            value.DepthOfFieldEnabled = reader.ReadBool(30);
            value.DepthOfFieldCircle = reader.ReadFloat(31);
            value.DepthOfFieldWidth = reader.ReadFloat(32);
            value.DepthOfFieldNear = reader.ReadFloat(33);
            value.DepthOfFieldMid = reader.ReadFloat(34);
            value.DepthOfFieldFar = reader.ReadFloat(35);
            return value;
        }
    }
}
