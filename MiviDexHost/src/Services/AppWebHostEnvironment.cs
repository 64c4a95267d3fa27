using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.FileProviders;
using Microsoft.Extensions.Hosting;

namespace MiviDex.Host.Services;

/// <summary>
/// The web environment of the back end that <see cref="AppWebManager"/> serves: the host's
/// environment, with the web root in the wwwroot folder of the content root.
/// </summary>
public sealed class AppWebHostEnvironment : IWebHostEnvironment
{
    public AppWebHostEnvironment(IHostEnvironment hostEnvironment)
    {
        EnvironmentName = hostEnvironment.EnvironmentName;
        ApplicationName = hostEnvironment.ApplicationName;
        ContentRootPath = hostEnvironment.ContentRootPath;
        ContentRootFileProvider = hostEnvironment.ContentRootFileProvider;
        WebRootPath = Path.Combine(ContentRootPath, "wwwroot");
        WebRootFileProvider = Directory.Exists(WebRootPath) ? new PhysicalFileProvider(WebRootPath) : new NullFileProvider();
    }

    public string EnvironmentName { get; set; }
    public string ApplicationName { get; set; }
    public string ContentRootPath { get; set; }
    public IFileProvider ContentRootFileProvider { get; set; }
    public string WebRootPath { get; set; }
    public IFileProvider WebRootFileProvider { get; set; }
}
