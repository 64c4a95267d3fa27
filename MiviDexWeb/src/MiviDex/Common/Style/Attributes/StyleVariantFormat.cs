namespace MiviDex.Common.Style.Attributes;

/// <summary>
/// How a style variant is stored and rendered, as the variants declare it. Directory variants are
/// kept as a folder of files under their OutDir; the others as one JSON file.
/// </summary>
public enum StyleVariantFormat
{
    Json,
    Default,
    Unknown,
    Raw,
    Configurable,
    Directory,
    Scss,
    Html,
    WEB,
    React,
    TsxCss,
    Component,
    Widget,
    Full,
    OVERLAY,
    STYLE_STATES,
    ScriptsAndStyles,
}
