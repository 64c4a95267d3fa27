// Stand-in for the S3 buckets the program downloads its default assets from (not rebuilt): the
// S3 calls the program makes, path-style, on the address given with --urls: ListObjects of a bucket
// and GetObject of a key. A bucket is a folder under --root (default: the current folder's
// "buckets"), a key a file in it; an empty or missing folder is an empty bucket. Request signatures
// are not checked.
using System.Xml.Linq;

namespace AssetBucketServer;

public static class Program
{
    private static readonly XNamespace S3 = "http://s3.amazonaws.com/doc/2006-03-01/";

    public static void Main(string[] args) => Build(args).Run();

    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateSlimBuilder(args);
        var root = Path.GetFullPath(builder.Configuration["root"] ?? "buckets");
        var app = builder.Build();

        app.MapGet("/{bucket}", (string bucket, string? prefix) =>
        {
            var folder = Path.Combine(root, bucket);
            var files = (Directory.Exists(folder) ? Directory.EnumerateFiles(folder, "*", SearchOption.AllDirectories) : [])
                .Select(f => (Key: Path.GetRelativePath(folder, f).Replace('\\', '/'), Info: new FileInfo(f)))
                .Where(f => f.Key.StartsWith(prefix ?? "", StringComparison.Ordinal))
                .OrderBy(f => f.Key, StringComparer.Ordinal);
            var listing = new XElement(S3 + "ListBucketResult",
                new XElement(S3 + "Name", bucket),
                new XElement(S3 + "Prefix", prefix ?? ""),
                new XElement(S3 + "IsTruncated", "false"),
                files.Select(f => new XElement(S3 + "Contents",
                    new XElement(S3 + "Key", f.Key),
                    new XElement(S3 + "LastModified", f.Info.LastWriteTimeUtc.ToString("yyyy-MM-ddTHH:mm:ss.fffZ")),
                    new XElement(S3 + "Size", f.Info.Length))));
            return Results.Text(listing.ToString(), "application/xml");
        });

        app.MapGet("/{bucket}/{**key}", (string bucket, string key) =>
        {
            var file = Path.GetFullPath(Path.Combine(root, bucket, key));
            return file.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.Ordinal) && File.Exists(file)
                ? Results.File(file, "application/octet-stream")
                : Results.Text(new XElement("Error", new XElement("Code", "NoSuchKey"), new XElement("Key", key)).ToString(),
                    "application/xml", statusCode: StatusCodes.Status404NotFound);
        });
        return app;
    }
}
