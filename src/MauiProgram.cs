using CommunityToolkit.Maui;
using Microsoft.Extensions.Logging;
using NorneLin.Services;
using NorneLin.ViewModels;
using NorneLin.Views;
#if ANDROID
using NorneLin.Controls;
using NorneLin.Handlers;
#endif

namespace NorneLin;

public static class MauiProgram
{
    public static MauiApp CreateMauiApp()
    {
        var builder = MauiApp.CreateBuilder();
        builder
            .UseMauiApp<App>()
            .UseMauiCommunityToolkit();

#if ANDROID
        builder.ConfigureMauiHandlers(handlers => handlers.AddHandler<ContentSizedWebView, ContentSizedWebViewHandler>());
#endif

#if DEBUG
        builder.Logging.AddDebug();
#endif

        builder.Services.AddSingleton<VelriBexService>();
        builder.Services.AddSingleton(Preferences.Default);
        builder.Services.AddSingleton(Connectivity.Current);

        // The tab pages live as long as the shell; ProfilePage and EditProfilePage share one view model.
        builder.Services.AddSingleton<LoginViewModel>();
        builder.Services.AddSingleton<LoginPage>();
        builder.Services.AddSingleton<HomeViewModel>();
        builder.Services.AddSingleton<HomePage>();
        builder.Services.AddSingleton<ProfileViewModel>();
        builder.Services.AddSingleton<ProfilePage>();
        builder.Services.AddTransient<EditProfilePage>();
        builder.Services.AddSingleton<LogoutViewModel>();
        builder.Services.AddSingleton<LogoutPage>();

        // Pushed pages get a fresh view model each time: theirs unregister from the messenger on the way back.
        builder.Services.AddTransient<ShiftsViewModel>();
        builder.Services.AddTransient<ShiftsPage>();
        builder.Services.AddTransient<ShiftDetailsViewModel>();
        builder.Services.AddTransient<ShiftDetailsPage>();
        builder.Services.AddTransient<AvailableShiftsViewModel>();
        builder.Services.AddTransient<AvailableShiftsPage>();
        builder.Services.AddTransient<AvailableShiftDetailsViewModel>();
        builder.Services.AddTransient<AvailableShiftDetailsPage>();
        builder.Services.AddTransient<SendMessageViewModel>();
        builder.Services.AddTransient<SendMessagePage>();

        return builder.Build();
    }
}
