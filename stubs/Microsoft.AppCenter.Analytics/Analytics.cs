// Stand-in for Microsoft.AppCenter.Analytics (the App Center service is retired and the package is
// not served here). Events are recorded locally through Trace; nothing goes over the network.
using System.Diagnostics;

namespace Microsoft.AppCenter.Analytics;

public static class Analytics
{
    public static void TrackEvent(string name, IDictionary<string, string>? properties = null)
    {
        var details = properties == null ? "" : " " + string.Join(", ", properties.Select(p => $"{p.Key}={p.Value}"));
        Trace.WriteLine($"Analytics: {name}{details}");
    }
}
