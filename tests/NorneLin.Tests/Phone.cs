using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Globalization;
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.DependencyInjection;
using NorneLin.Device;
using NorneLin.Helpers;
using NorneLin.Services;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NorneLin.Tests;

static class Culture
{
    /// <summary>Dates and times read the same on every machine.</summary>
    [ModuleInitializer]
    internal static void Invariant() => CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
}

/// <summary>The API stand-in on a free loopback port; its console carries the sign-in codes.</summary>
public sealed class Server : IDisposable
{
    readonly Process process;
    readonly List<string> lines = [];

    public Server()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Url = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
        listener.Stop();
        var dll = typeof(Server).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().Single(a => a.Key == "VelriBexApi").Value;
        process = Process.Start(new ProcessStartInfo("dotnet", [dll!, "--urls", Url]) { RedirectStandardOutput = true })!;
        process.OutputDataReceived += (_, e) => { lock (lines) { lines.Add(e.Data ?? ""); } };
        process.BeginOutputReadLine();
        Wait(() => lines.Any(l => l.Contains("Now listening")), "the server to start");
    }

    public string Url { get; }

    public string Code(string email)
    {
        // Each code is read once, so a later sign-in waits for the code sent for it.
        var prefix = $"code for {email}: ";
        string code = null;
        Wait(() => (code = lines.LastOrDefault(l => l.StartsWith(prefix))?[prefix.Length..]) != null, "a code");
        lock (lines)
        {
            lines.RemoveAll(l => l.StartsWith(prefix));
        }
        return code;
    }

    void Wait(Func<bool> done, string what)
    {
        var end = DateTime.UtcNow.AddSeconds(20);
        while (!Locked(done))
        {
            Assert.True(DateTime.UtcNow < end && !process.HasExited, $"Waited in vain for {what}.");
            Thread.Sleep(50);
        }
    }

    bool Locked(Func<bool> done)
    {
        lock (lines)
        {
            return done();
        }
    }

    public void Dispose()
    {
        process.Kill();
        process.WaitForExit();
    }
}

/// <summary>A fresh start of the app on the device stand-in, talking to its own server.</summary>
public sealed class Phone : IDisposable
{
    readonly string preferences = Path.GetTempFileName();
    public readonly List<string> Toasts = [];

    public Phone()
    {
        Server = new Server();
        Environment.SetEnvironmentVariable("VELRIBEX_API", Server.Url);
        File.Delete(preferences);
        Start();
    }

    public Server Server { get; }

    public DeviceHost Host { get; private set; }

    public VelriBexService Service => Host.MauiApp.Services.GetRequiredService<VelriBexService>();

    public string Screen => Host.Screen();

    /// <summary>A new process starts with no messenger registrations and no loaded organizations.</summary>
    public void Start()
    {
        Host?.Dispose();
        WeakReferenceMessenger.Default.Reset();
        Globals.HasLoadedOrganizations = false;
        Host = new DeviceHost(preferences, line => Toasts.Add(line.Replace("TOAST: ", "")));
    }

    public string Do(params string[] commands)
    {
        foreach (var command in commands)
        {
            Host.Run(command);
        }
        return Screen;
    }

    /// <summary>Waits for a call of the app's own, letting the app's main thread run meanwhile.</summary>
    public T Await<T>(Task<T> task)
    {
        while (!task.IsCompleted)
        {
            Host.Settle();
        }
        return task.Result;
    }

    public string SignIn(string email = "ana@example.org")
    {
        Do($"type emailAddress {email}", "tap Continue");
        return Do($"type code {Server.Code(email)}", "tap Enter");
    }

    public void Dispose()
    {
        Host.Dispose();
        Server.Dispose();
        File.Delete(preferences);
    }
}
