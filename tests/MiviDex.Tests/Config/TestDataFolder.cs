using System.Runtime.CompilerServices;
using MiviDex.Common.Config;

namespace MiviDex.Tests.Config;

/// <summary>
/// Points every test of this assembly at one temporary data folder before any test runs, so no test
/// reads or writes the user's app data.
/// </summary>
internal static class TestDataFolder
{
    public static string Path { get; private set; } = "";

    [ModuleInitializer]
    internal static void Init()
    {
        Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "mividex-tests-" + Guid.NewGuid().ToString("N"));
        ConfigUtils.BaseAppDataPath = Path;
        // The crash report folder is fixed when the generator is first used; a test class that
        // starts the program in a folder of its own must not be the first.
        RuntimeHelpers.RunClassConstructor(typeof(MiviDex.Host.Services.CrashReportGenerator).TypeHandle);
    }
}
