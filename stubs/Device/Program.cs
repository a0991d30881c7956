// Device stand-in: runs NorneLin as a phone would, printing each screen as text and taking
// commands on stdin (tap, type, date, refresh, back, tab, network, outside, quit).
using NorneLin.Device;

var preferences = Environment.GetEnvironmentVariable("NORNELIN_PREFERENCES")
    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "NorneLin", "preferences.json");
var host = new DeviceHost(preferences, Console.WriteLine);
Console.WriteLine(host.Screen());
while (Console.ReadLine() is { } line)
{
    if (line.Trim() == "quit")
    {
        break;
    }
    Console.WriteLine("> " + line);
    try
    {
        host.Run(line);
    }
    catch (Exception ex) when (ex is ArgumentException or InvalidOperationException)
    {
        Console.WriteLine("? " + ex.Message);
    }
    Console.WriteLine(host.Screen());
}
