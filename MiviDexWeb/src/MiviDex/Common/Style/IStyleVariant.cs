using MiviDex.Common.Config;

namespace MiviDex.Common.Style;

/// <summary>
/// A style variant of an overlay: a config file whose class carries a [StyleVariant] attribute
/// naming where and under which type identifier its variants are stored.
/// </summary>
public interface IStyleVariant : IConfigFile
{
}
