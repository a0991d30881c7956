/*
 * Runs a two-step sign-in: the user enters an email address, the service is asked to send a code
 * to it, and then the user enters that code to be authorized. EnterEmailAddress chooses which step
 * is shown, and EnterCode is always its inverse. SendEmailAsync moves the form to the code step
 * only when sending succeeds. LoginAsync sends the stored email and the code, broadcasts a
 * LoginMessage on success, goes to the home page and resets the form. Both async commands do
 * nothing while IsBusy is set or their input is missing, show an alert on a failed result, and log
 * any exception.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using NorneLin.Messages;
using Microsoft.AppCenter.Analytics;
using Microsoft.Extensions.Logging;
using System.Diagnostics.CodeAnalysis;
using NorneLin.Services;

using CommunityToolkit.Mvvm.Input;

namespace NorneLin.ViewModels;

public partial class LoginViewModel : BaseViewModel
{
    #region Constants
    public string WelcomeLabel => "Welcome!";
    public string EnterEmailInstructionsLabel => "Enter your email address.";
    public string EnterEmailButtonLabel => "Continue";
    public string WelcomeLabel2 => "Now,";
    public string CheckEmailForCodeLabel => "check your email for a code";
    public string AuthenticateLabel => "Enter";
    public string EnterDifferentEmailLabel => "Back";
    public string EnterDifferentEmailLabelHeader => "Didn't receive a code?";
    public string EnterDifferentEmailLabelText => "Click the Back button and try again.";
    #endregion
    
    private readonly VelriBexService velriBexService;
    private readonly Microsoft.Maui.Networking.IConnectivity connectivity;
    readonly ILogger<LoginViewModel> _logger;

    #region Observables
    /// <summary>
    /// The generated EmailAddress property also raises a change for EmailHasValue, so bindings on
    /// that flag refresh as the user types.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(EmailHasValue))]
    public string emailAddress;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CodeEntered))]
    public string code;

    /// <summary>
    /// True shows the email step and false shows the code step. Dependent properties are
    /// re-announced so both views and the code check update together.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(EnterCode))]
    [NotifyPropertyChangedFor(nameof(CodeEntered))]
    public bool enterEmailAddress;
    #endregion
        
    public LoginViewModel(VelriBexService velriBexService, Microsoft.Maui.Networking.IConnectivity connectivity, ILogger<LoginViewModel> logger)
	{
		this.velriBexService = velriBexService;
        this.connectivity = connectivity;
        _logger = logger;
        // Every new instance starts at the email step.
        EnterEmailAddress = true;
    }


    #region Properties
    public bool EnterCode => !EnterEmailAddress;
    
    public bool EmailEntered => !string.IsNullOrWhiteSpace(EmailAddress);
    public bool EmailHasValue => !string.IsNullOrWhiteSpace(EmailAddress);
    /// <summary>
    /// Needs at least 3 characters, and the length counts spaces: "12" fails, "123" passes, and "
    /// 5" also passes because it is not all whitespace.
    /// </summary>
    public bool CodeEntered => !string.IsNullOrWhiteSpace(Code) && Code.Length >= 3;
    #endregion

    #region Commands

    [RelayCommand]
    async Task SendEmailAsync()
    {
        if (!EmailEntered || IsBusy)
        {
            return;
        }

        try
        {
            // When offline, only an alert is shown and IsBusy is never set, though the finally
            // block still clears it.
            if (connectivity.NetworkAccess != Microsoft.Maui.Networking.NetworkAccess.Internet)
            {
                await Shell.Current.DisplayAlert("No connectivity!", "Please check internet and try again.", "OK");
            }
            else
            {
                IsBusy = true;
                Analytics.TrackEvent("Login", new Dictionary<string, string> {{"Send Email", ""}});

                var result = await velriBexService.SendEmailAsync(EmailAddress);
                if (result != null && result.IsSuccessful)
                {
                    // The old code is cleared before switching steps, so the code step opens
                    // empty.
                    Code = null;
                    EnterEmailAddress = false;
                }
                else if (result != null && !string.IsNullOrEmpty(result.ErrorMessage))
                {
                    // A message from the service is preferred, and the generic text below is the
                    // fallback when there is none.
                    await Shell.Current.DisplayAlert("Error!", result.ErrorMessage, "OK");
                }
                else
                {
                    await Shell.Current.DisplayAlert("Error!", "Unable to send email.", "OK");
                }
            }
        }
        catch (Exception ex)
        {
            // The exception is only logged and no alert is shown; the finally block still releases
            // IsBusy.
            _logger.LogError(ex, nameof(SendEmailAsync));
        }
        finally
        {
            IsBusy = false;
        }

    }


    [RelayCommand]
    async Task LoginAsync()
    {
        if (!CodeEntered || IsBusy)
        {
            return;
        }

        try
        {
            if (connectivity.NetworkAccess != Microsoft.Maui.Networking.NetworkAccess.Internet)
            {
                await Shell.Current.DisplayAlert("No connectivity!", "Please check internet and try again.", "OK");
            }
            else
            {
                IsBusy = true;
                Analytics.TrackEvent("Login", new Dictionary<string, string> {{"Send Code", ""}});

                // Sends the email held over from the first step together with the entered code.
                var result = await velriBexService.AuthorizeAsync(EmailAddress, Code);

                if (result != null && result.IsSuccessful)
                {
                    // for ViewModels to know login is successful
                    WeakReferenceMessenger.Default.Send(new LoginMessage(true));
                    await Shell.Current.GoToAsync("//HomePage");

                    // The form is reset after navigation, so a later return to the login page
                    // starts again at an empty email step.
                    EnterEmailAddress = true;
                    EmailAddress = null;
                    Code = null;
                }
                else if (result != null && !string.IsNullOrEmpty(result.ErrorMessage))
                {
                    await Shell.Current.DisplayAlert("Error!", result.ErrorMessage, "OK");
                }
                else
                {
                    await Shell.Current.DisplayAlert("Error!", "Unable to login.", "OK");
                }
            }

        }
        catch (Exception ex)
        {
            _logger.LogError(ex, nameof(LoginAsync));
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// Clears both fields and goes back to the email step. It has no IsBusy guard and can run at
    /// any time.
    /// </summary>
    [RelayCommand]
    void UseDifferentEmail()
    {
        EmailAddress = null;
        Code = null;
        EnterEmailAddress = true;
    }


    #endregion

}
