/*
 * Declares an exception type that carries a message and, through its second constructor, the
 * underlying exception that caused it.
 */
using System;
using System.Collections.Concurrent;
using System.Net.Http;
using System.Text.Json;
using System.Web;
using Microsoft.Extensions.DependencyInjection;
using Serilog;

namespace MiviDex.Web.Services;

#nullable enable

public class FontLoadException : Exception {
    
    public FontLoadException(string message) : base(message) { }
    public FontLoadException(string message, Exception inner) : base(message, inner) { }
    
}
