// Device stand-in: what the phone answers through MAUI Essentials. The net10.0 reference build of
// Essentials throws for these, so stand-ins are installed through Essentials' own internal setters.
using System.Reflection;
using System.Text.Json;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using Microsoft.Maui.Storage;

namespace NorneLin.Device;

public static class Essentials
{
    public static void Install(string preferencesFile, Action<string> output)
    {
        Set(typeof(DeviceInfo), "SetCurrent", new DeviceInfoStandIn());
        Set(typeof(DeviceDisplay), "SetCurrent", new DeviceDisplayStandIn());
        Set(typeof(AppInfo), "SetCurrent", new AppInfoStandIn());
        Set(typeof(Connectivity), "SetCurrent", new ConnectivityStandIn());
        Set(typeof(Preferences), "SetDefault", new FilePreferences(preferencesFile));
        Set(typeof(Launcher), "SetDefault", new LauncherStandIn(output));
    }

    static void Set(Type type, string setter, object implementation) =>
        type.GetMethod(setter, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)!.Invoke(null, [implementation]);
}

class DeviceInfoStandIn : IDeviceInfo
{
    public string Model => "Device stand-in";
    public string Manufacturer => "NorneLin";
    public string Name => "Device stand-in";
    public string VersionString => "1.0";
    public Version Version => new(1, 0);
    public DevicePlatform Platform => DevicePlatform.Create("Device stand-in");
    public DeviceIdiom Idiom => DeviceIdiom.Phone;
    public DeviceType DeviceType => DeviceType.Virtual;
}

class DeviceDisplayStandIn : IDeviceDisplay
{
    public bool KeepScreenOn { get; set; }
    public DisplayInfo MainDisplayInfo => new(1080, 2340, 2.625, DisplayOrientation.Portrait, DisplayRotation.Rotation0);
    /// <summary>
    /// The handlers are dropped, so this stub never raises MainDisplayInfoChanged, unlike MAUI,
    /// which raises it when the display changes.
    /// </summary>
    public event EventHandler<DisplayInfoChangedEventArgs>? MainDisplayInfoChanged { add { } remove { } }
}

public class AppInfoStandIn : IAppInfo
{
    public string PackageName => "nornelin";
    public string Name => "NorneLin";
    public string VersionString => "1.0";
    public Version Version => new(1, 0);
    public string BuildString => "1";
    /// <summary>
    /// ShowSettingsUI does nothing in this stub, while MAUI opens the app's settings page.
    /// </summary>
    public void ShowSettingsUI() { }
    public AppTheme RequestedTheme { get; set; } = AppTheme.Light;
    public AppPackagingModel PackagingModel => AppPackagingModel.Unpackaged;
    public LayoutDirection RequestedLayoutDirection => LayoutDirection.LeftToRight;
}

class ConnectivityStandIn : IConnectivity
{
    public IEnumerable<ConnectionProfile> ConnectionProfiles => [ConnectionProfile.Ethernet];
    public NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
    public event EventHandler<ConnectivityChangedEventArgs>? ConnectivityChanged { add { } remove { } }
}

/// <summary>Preferences kept in a JSON file, so a second start finds what the first saved.</summary>
class FilePreferences(string file) : IPreferences
{
    Dictionary<string, string> Load() =>
        File.Exists(file) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file)) ?? [] : [];

    void Save(Dictionary<string, string> values)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file))!);
        File.WriteAllText(file, JsonSerializer.Serialize(values));
    }

    static string Key(string key, string? sharedName) => sharedName == null ? key : sharedName + "/" + key;

    public bool ContainsKey(string key, string? sharedName = null) => Load().ContainsKey(Key(key, sharedName));

    public void Remove(string key, string? sharedName = null)
    {
        var values = Load();
        values.Remove(Key(key, sharedName));
        Save(values);
    }

    /// <summary>
    /// Clear ignores sharedName in this stub and empties the whole file, unlike MAUI Preferences,
    /// which clears only the named shared container.
    /// </summary>
    public void Clear(string? sharedName = null) => Save([]);

    public void Set<T>(string key, T value, string? sharedName = null)
    {
        var values = Load();
        if (value == null)
        {
            values.Remove(Key(key, sharedName));
        }
        else
        {
            values[Key(key, sharedName)] = JsonSerializer.Serialize(value);
        }
        Save(values);
    }

    public T Get<T>(string key, T defaultValue, string? sharedName = null) =>
        Load().TryGetValue(Key(key, sharedName), out var json) ? JsonSerializer.Deserialize<T>(json)! : defaultValue;
}

/// <summary>There is no browser, dialler or mail app: the link is printed.</summary>
class LauncherStandIn(Action<string> output) : ILauncher
{
    /// <summary>
    /// Every URI counts as openable in this stub, whereas MAUI's launcher asks the platform whether
    /// an app can handle it.
    /// </summary>
    public Task<bool> CanOpenAsync(Uri uri) => Task.FromResult(true);

    public Task<bool> OpenAsync(Uri uri)
    {
        output($"OPEN: {uri}");
        return Task.FromResult(true);
    }

    public Task<bool> OpenAsync(OpenFileRequest request) => Task.FromResult(false);

    public Task<bool> TryOpenAsync(Uri uri) => OpenAsync(uri);
}
