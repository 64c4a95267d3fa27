/*
 * Builds an HTML script tag once from a constant JavaScript body and splices it into an HTML
 * string: after the first opening head tag that matches, or at the front if none does. The script
 * runs only inside a framed page. It wraps the console methods debug, log, info, warn and error,
 * and listens for window errors and unhandled promise rejections, posting each entry to the parent
 * window.
 */
using System.Text.RegularExpressions;

namespace MiviDex.Web.Middleware;

/// <summary>
/// Injects a tiny inline script into HTML responses so that console output
/// and uncaught JavaScript errors from a Custom Overlay (loaded in an iframe)
/// are forwarded to the parent window via postMessage.
/// </summary>
internal static partial class CustomOverlayConsoleScript
{
    /// <summary>
    /// Each wrapped console call still reaches the original method first. Entries are capped at 200
    /// per one-second window, and a later warning reports the dropped count. Messages longer than
    /// 2000 characters are cut. The busy flag stops a console call made during postMessage from
    /// sending again. The error listener uses the capture phase.
    /// </summary>
    private const string Script = """
        (function(){
        if(window.parent===window)return;
        var MAX=2000,LIMIT=200,ws=0,n=0,dropped=0,busy=false,timer=null;
        function send(level,message,detail){
        if(busy)return;busy=true;
        try{window.parent.postMessage({source:'lb-custom-overlay',type:'console-entry',payload:{level:level,message:message,detail:detail}},'*');}catch(e){}
        busy=false;
        }
        function flush(){timer=null;if(!dropped)return;var d=dropped;dropped=0;send('warn',d+' further console messages suppressed (rate limit).');}
        function allow(){var t=Date.now();if(t-ws>=1000){ws=t;n=0;if(dropped)flush();}if(n>=LIMIT){dropped++;if(!timer)timer=setTimeout(flush,1000);return false;}n++;return true;}
        function str(v){
        if(typeof v==='string')return v;
        if(v===null)return 'null';
        if(v===undefined)return 'undefined';
        if(v instanceof Error)return v.name+': '+v.message;
        if(typeof Element!=='undefined'&&v instanceof Element)return '<'+v.tagName.toLowerCase()+'>';
        if(typeof v==='object'){var seen=[];try{return JSON.stringify(v,function(k,x){if(typeof x==='function')return '[Function]';if(typeof x==='object'&&x!==null){if(seen.indexOf(x)>=0)return '[Circular]';seen.push(x);}return x;});}catch(e){return String(v);}}
        return String(v);
        }
        function cut(s){return s.length>MAX?s.slice(0,MAX)+'…':s;}
        function fmt(a){var o=[];for(var i=0;i<a.length;i++)o.push(str(a[i]));return cut(o.join(' '));}
        function stack(a){for(var i=0;i<a.length;i++)if(a[i] instanceof Error)return a[i].stack;}
        var map={debug:'debug',log:'info',info:'info',warn:'warn',error:'error'};
        Object.keys(map).forEach(function(m){
        var orig=console[m]?console[m].bind(console):function(){};
        console[m]=function(){orig.apply(null,arguments);if(allow())send(map[m],fmt(arguments),stack(arguments));};
        });
        window.addEventListener('error',function(e){if(!allow())return;var w=e.filename?' ('+e.filename+':'+e.lineno+':'+e.colno+')':'';send('error',cut(e.message+w),e.error&&e.error.stack);},true);
        window.addEventListener('unhandledrejection',function(e){if(!allow())return;send('error',cut('Unhandled promise rejection: '+str(e.reason)),e.reason&&e.reason.stack);});
        })();
        """;

    /// <summary>
    /// Built once, so every injection reuses the same string.
    /// </summary>
    private static readonly string s_tag = $"<script>{Script}</script>";

    /// <summary>
    /// The \b keeps tags such as &lt;header&gt; from matching, and IgnoreCase accepts &lt;HEAD&gt;.
    /// </summary>
    [GeneratedRegex(@"<head\b[^>]*>", RegexOptions.IgnoreCase)]
    private static partial Regex HeadOpenRegex();

    /// <summary>
    /// Inserts the console-forwarding script right after the opening &lt;head&gt; tag,
    /// or at the very start if no head tag is present.
    /// </summary>
    public static string InjectInto(string html)
    {
        var match = HeadOpenRegex().Match(html);
        if (match.Success)
        {
            // Inserting at Index + Length puts the tag just past the '>'; for "<html><head>", that
            // is Index 6 plus Length 6, so position 12.
            return html.Insert(match.Index + match.Length, s_tag);
        }
        // With no head tag, prepending keeps the script ahead of the document's own code.
        return s_tag + html;
    }
}
