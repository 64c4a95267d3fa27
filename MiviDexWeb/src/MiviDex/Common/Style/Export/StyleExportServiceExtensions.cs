using Microsoft.Extensions.DependencyInjection;

namespace MiviDex.Common.Style.Export;

public static class StyleExportServiceExtensions
{
    /// <summary>
    /// Registers the style package service; configure sets the export options it uses when a call
    /// gives none.
    /// </summary>
    public static IServiceCollection AddStyleExportServices(IServiceCollection services, Action<StyleExportOptions>? configure)
    {
        var defaults = new StyleExportOptions { IncludeAssets = true };
        configure?.Invoke(defaults);
        services.AddSingleton(provider => ActivatorUtilities.CreateInstance<StylePackageService>(provider, defaults));
        return services;
    }
}
