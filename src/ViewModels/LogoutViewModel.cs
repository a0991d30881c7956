/*
 * Handles logout confirmation. The logout command passes a newly constructed settings object to
 * the service, broadcasts a LogoutMessage, and then always navigates to the login page. The cancel
 * command returns to the home page.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using NorneLin.Messages;
using NorneLin.Services;
using CommunityToolkit.Mvvm.Input;

using Microsoft.AppCenter.Analytics;
using Microsoft.Extensions.Logging;
using System.Diagnostics.CodeAnalysis;

namespace NorneLin.ViewModels;

public partial class LogoutViewModel : BaseViewModel
{
    readonly ILogger<LogoutViewModel> _logger;
    private readonly VelriBexService velriBexService;
    public string LogoutHeaderLabel => "Log out?";
    public string LogoutLabel => "To access the app, you will need to Login again.";
    public string LogoutButtonLabel => "Yes, log out";
    public string CancelButtonLabel => "Do not log out";

    public LogoutViewModel()
    {
    }

    public LogoutViewModel(VelriBexService velriBexService, ILogger<LogoutViewModel> logger)
	{
		this.velriBexService = velriBexService;
        _logger = logger;
    }

    [RelayCommand]
    async Task LogoutAsync()
    {
        // Returning here skips the try block, so no navigation happens on this path.
        if (IsBusy)
        {
            return;
        }

        try
        {
            IsBusy = true;

            Analytics.TrackEvent("Login", new Dictionary<string, string> {{"Logout", ""}});
            // The target-typed new() builds a fresh instance of the method's parameter type, which
            // replaces the current user settings.
            velriBexService.UpdateUserSettings(new());

            WeakReferenceMessenger.Default.Send(new LogoutMessage(true));
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, nameof(LogoutAsync));
        }
        finally
        {
            IsBusy = false;
            // Runs in finally, so the app moves to the login page even if the settings update or
            // the message send throws.
            await Shell.Current.GoToAsync("//LoginPage");
        }

    }

    [RelayCommand]
    async Task CancelAsync()
    {
        await Shell.Current.GoToAsync("//HomePage");
    }


}
