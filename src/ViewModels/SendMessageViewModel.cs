/*
 * View model for a page that sends a free-text message about one shift. Shell navigation hands
 * over the shift under the "Shift" query key, and the organization name is then looked up in the
 * service's user settings. The send command runs only when text is entered, a shift is set and no
 * send is in progress. It posts through the service, then either shows a toast and navigates back,
 * or shows an alert.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.AppCenter.Analytics;
using Microsoft.Extensions.Logging;
using NorneLin.Models.VelriBex;
using NorneLin.Services;

namespace NorneLin.ViewModels;

public partial class SendMessageViewModel : BaseViewModel, IQueryAttributable
{
    private readonly VelriBexService velriBexService;
    private readonly ILogger<SendMessageViewModel> _logger;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(MessageEntered))]
    string messageText;

    [ObservableProperty]
    ShiftItemDto shift;

    [ObservableProperty]
    string organizationName;

    public string SendMessageLabel => "Send Message";
    public string SendMessageToLabel => "To:";
    public string SendMessageSubjectLabel => "Subject:";
    public string MessageDetailsLabel => "Enter message here...";
    public string SendButtonLabel => "Send";
    public string CancelButtonLabel => "Cancel";
    /// <summary>
    /// The NotifyPropertyChangedFor attribute raises this together with MessageText, so bindings to
    /// it refresh as the user types.
    /// </summary>
    public bool MessageEntered => !String.IsNullOrWhiteSpace(MessageText) && MessageText.Length > 0;
    
    public SendMessageViewModel(VelriBexService velriBexService, ILogger<SendMessageViewModel> logger)
    {
        this.velriBexService = velriBexService;
        _logger = logger;
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // Indexing throws KeyNotFoundException when no "Shift" entry was passed. A null value
        // leaves Shift null and skips the name lookup.
        Shift = (ShiftItemDto)query["Shift"];

        if (Shift != null)
        {
            SetOrganizationName(Shift.OrganizationId);
        }
    }

   [RelayCommand]
    async Task SendMessageAsync()
    {
        // IsBusy stays set until the finally block runs, so a second tap during a send returns
        // here.
        if (IsBusy || !MessageEntered || Shift == null) return;

        try
        {
            // Turn on indicator
            IsBusy = true;

            Analytics.TrackEvent("SendMessage");

            var response = await velriBexService.SendMessage(Shift.Id, Shift.OrganizationId, MessageText);

            // A null response, or a failure with no error text, falls through to the generic
            // alert.
            if (response != null && response.IsSuccessful)
            {
                await Toast.Make("Your message has been sent. Thank you!", CommunityToolkit.Maui.Core.ToastDuration.Short, 14).Show();
                await Shell.Current.GoToAsync("..");
            }
            else if (response != null && !string.IsNullOrEmpty(response.ErrorMessage))
            {
                await Shell.Current.DisplayAlert("Error!", response.ErrorMessage, "OK");
            }
            else
            {
                await Shell.Current.DisplayAlert("Error!", "Unable to send your message.", "OK");
            }
        }
        catch (Exception ex)
        {
            // Exceptions are only logged, so the user sees no alert.
            _logger.LogError(ex, nameof(SendMessageAsync));
        }
        finally
        {
            // Turn off indicator
            IsBusy = false;
        }
    }

    [RelayCommand]
    async Task CancelAsync()
    {
        await Shell.Current.GoToAsync("..");
    }

    void SetOrganizationName(int organizationId)
    {
        var userSettings = velriBexService.GetUserSettings();
        // If the settings, the list or a matching id is missing, OrganizationName keeps its
        // previous value.
        var organization = userSettings?.Organizations?.Find(o => o.Id == organizationId);

        if (organization?.Name is not null)
        {
            OrganizationName = organization.Name;
        }
    }
}
