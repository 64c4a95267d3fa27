namespace MiviDex.Common.Style.Shared;

/// <summary>
/// Linear is the zero value and so the default.
/// </summary>
public enum GradientType
{
    Linear,
    Radial
}
