/*
 * Event data carrying one URL string, set at construction and read-only afterwards.
 */
using System;

namespace MiviDex.Web.Utils.Events;

public class AppWebManagerStartedEventArgs : EventArgs
{
    public string Url { get; }
    public AppWebManagerStartedEventArgs(string url)
    {
        Url = url;
    }
}
