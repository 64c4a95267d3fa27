using System.Numerics;

namespace MiviDex.GameLib.Cinematics;

/// <summary>
/// Converts between a prop's Euler rotation in degrees (X pitch, Y yaw, Z roll; roll applied first,
/// then pitch, then yaw) and the quaternion the scene's transforms carry.
/// </summary>
public static class CinematicRotation
{
    private const float DegreesToRadians = MathF.PI / 180f;

    public static Quaternion ToQuaternion(float xDegrees, float yDegrees, float zDegrees) =>
        Quaternion.CreateFromYawPitchRoll(yDegrees * DegreesToRadians, xDegrees * DegreesToRadians, zDegrees * DegreesToRadians);

    /// <summary>
    /// The Euler angles of the rotation that lie nearest the hint: each angle is moved by whole turns
    /// toward it, and of the two Euler triples that give one rotation the nearer is taken, so a pose
    /// read back from the gizmo does not jump between 180 and -180.
    /// </summary>
    public static Vector3 ToEulerDegrees(Quaternion rotation, Vector3 hint)
    {
        var q = Quaternion.Normalize(rotation);
        var sinPitch = Math.Clamp(2f * (q.W * q.X - q.Y * q.Z), -1f, 1f);
        var pitch = MathF.Asin(sinPitch) / DegreesToRadians;
        var yaw = MathF.Atan2(2f * (q.W * q.Y + q.X * q.Z), 1f - 2f * (q.X * q.X + q.Y * q.Y)) / DegreesToRadians;
        var roll = MathF.Atan2(2f * (q.W * q.Z + q.X * q.Y), 1f - 2f * (q.X * q.X + q.Z * q.Z)) / DegreesToRadians;

        var first = Unwrap(new Vector3(pitch, yaw, roll), hint);
        var second = Unwrap(new Vector3(180f - pitch, yaw + 180f, roll + 180f), hint);
        return Vector3.DistanceSquared(first, hint) <= Vector3.DistanceSquared(second, hint) ? first : second;
    }

    private static Vector3 Unwrap(Vector3 angles, Vector3 hint) =>
        new(Near(angles.X, hint.X), Near(angles.Y, hint.Y), Near(angles.Z, hint.Z));

    private static float Near(float angle, float hint) => angle + 360f * MathF.Round((hint - angle) / 360f);
}
