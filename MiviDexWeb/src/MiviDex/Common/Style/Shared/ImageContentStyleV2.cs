namespace MiviDex.Common.Style.Shared;

/// <summary>
/// A picture an image node shows: its asset address and alternative text.
/// </summary>
public class ImageContentStyleV2
{
    public string Url { get; set; } = "";
    public string Alt { get; set; } = "";

    public ImageContentStyleV2()
    {
    }

    public ImageContentStyleV2(string Url, string Alt = "")
    {
        this.Url = Url;
        this.Alt = Alt;
    }
}
