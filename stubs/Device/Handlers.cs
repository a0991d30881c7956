// Device stand-in: the least a platform gives the window and pages so that MAUI can run the app and
// deliver its alerts. Nothing is drawn; DeviceHost prints the pages as text instead.
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Controls.Internals;

namespace NorneLin.Device;

class WindowHandler() : ElementHandler<IWindow, object>(new PropertyMapper<IWindow, WindowHandler>())
{
    protected override object CreatePlatformElement() => new();
}

class PageHandler() : ViewHandler<IView, object>(new PropertyMapper<IView, PageHandler>())
{
    protected override object CreatePlatformView() => new();
}

/// <summary>The app's services, plus the alert service a platform adds.</summary>
class DeviceServices(IServiceProvider services, Func<Page, AlertArguments, Task<bool>> displayAlert) : IServiceProvider, IKeyedServiceProvider
{
    public object? GetService(Type serviceType) => services.GetService(serviceType);

    public object? GetKeyedService(Type serviceType, object? serviceKey) =>
        Equals(serviceKey, "Microsoft.Maui.Controls.DisplayAlert") && serviceType == displayAlert.GetType()
            ? displayAlert
            : (services as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey);

    public object GetRequiredKeyedService(Type serviceType, object? serviceKey) =>
        GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"No service for {serviceType}.");
}
