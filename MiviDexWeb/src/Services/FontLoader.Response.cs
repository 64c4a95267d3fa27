/*
 * Records that System.Text.Json can fill from a font-list response, made of a kind string and a
 * list of font entries. Each property starts empty, so members missing from the JSON stay empty
 * rather than null.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace MiviDex.Web.Services;

#nullable enable

public record GoogleFontResponse {

    public string Kind { get; set; } = "";

    public List<FontData> Items { get; set; } = [];
    
}

public record FontData {
    
    public string Family { get; set; } = "";
    
    public List<string> Variants { get; set; } = [];
    
    /// <summary>
    /// The serializer skips this property, so it stays empty after reading; Version and
    /// LastModified behave the same way.
    /// </summary>
    [property: JsonIgnore]
    public List<string> Subsets { get; set; } = [];
    
    [property: JsonIgnore]
    public string Version { get; set; } = "";

    [property: JsonIgnore]
    public string LastModified { get; set; } = "";
    
    public Dictionary<string, string> Files { get; set; } = [];

    public string Category { get; set; } = "";

    public string Kind { get; set; } = "";

    public string Menu { get; set; } = "";
    
}
