/*
 * Backs the shift detail page: it receives a ShiftItemDto through Shell query attributes, loads
 * that shift's check-in and check-out state from VelriBexService, and exposes flags and formatted
 * times for the page to bind to. The check-in, check-out and cancel commands only open
 * confirmation popups. The service calls that change a shift run in handlers for messages
 * registered with WeakReferenceMessenger in the constructor. IsBusy is shared by every step as a
 * re-entry guard. GoBackAsync removes the message registrations before leaving the page.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AppCenter.Analytics;
using Microsoft.Extensions.Logging;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Networking;
using System.ComponentModel.DataAnnotations;
using NorneLin.Messages;
using NorneLin.Models;
using NorneLin.Models.Response;
using NorneLin.Models.VelriBex;
using NorneLin.Services;
using NorneLin.Views.Popups;

namespace NorneLin.ViewModels;

public partial class ShiftDetailsViewModel : BaseViewModel, IQueryAttributable
{
    #region Services

    private readonly VelriBexService velriBexService;
    private readonly IConnectivity connectivity;
    private readonly ILogger<ShiftDetailsViewModel> _logger;

    #endregion

    #region Fields

    /// <summary>
    /// Set to false after every load, so a pull-to-refresh indicator bound to it stops once
    /// GetShiftDetails finishes, fails or returns early.
    /// </summary>
    [ObservableProperty]
    private bool isRefreshing;

    /// <summary>
    /// Set only from the "Shift" query key; most commands and the details load do nothing while it
    /// is null.
    /// </summary>
    [ObservableProperty]
    private ShiftItemDto shift;

    [ObservableProperty]
    private string organizationName;

    /// <summary>
    /// A change re-raises PropertyChanged for the four derived button flags, so the buttons update
    /// when a details load assigns the state.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CheckInEnabled))]
    [NotifyPropertyChangedFor(nameof(CheckOutEnabled))]
    [NotifyPropertyChangedFor(nameof(ShowCheckIn))]
    [NotifyPropertyChangedFor(nameof(ShowCheckOut))]
    private bool isCheckedIn;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CheckInEnabled))]
    [NotifyPropertyChangedFor(nameof(CheckOutEnabled))]
    [NotifyPropertyChangedFor(nameof(ShowCheckIn))]
    [NotifyPropertyChangedFor(nameof(ShowCheckOut))]
    private bool isCheckedOut;

    /// <summary>
    /// A public field used as the generator's backing field; the generated CheckInDateTime property
    /// also notifies CheckInDateFormatted.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CheckInDateFormatted))]
    public DateTime? checkInDateTime;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CheckOutDateFormatted))]
    public DateTime? checkOutDateTime;

    #endregion

    #region Labels

    /// <summary>
    /// Fixed English text for the page's bindings; these label properties never raise change
    /// notifications.
    /// </summary>
    public string PageHeader
    {
        get { return "Shift Detail"; }
    }

    public string CheckInLabel
    {
        get { return "Check In"; }
    }

    public string CheckOutLabel
    {
        get { return "Check Out"; }
    }

    public string SendMessageLabel
    {
        get { return "Send Message"; }
    }

    public string CancelShiftLabel
    {
        get { return "Cancel Shift"; }
    }

    public string ShiftDetailsLabel
    {
        get { return "Shift Details"; }
    }

    public string CheckedInAtLabel
    {
        get { return "Checked in at:"; }
    }

    public string CheckedOutAtLabel
    {
        get { return "Checked out at:"; }
    }

    #endregion

    #region Bindable Properties

    public bool CheckInEnabled
    {
        get { return !IsCheckedIn && !IsCheckedOut; }
    }

    public bool CheckOutEnabled
    {
        // Reduces to IsCheckedIn && !IsCheckedOut, because the first clause is true whenever the
        // second is: checked in but not out gives true, and both true gives false.
        get { return (IsCheckedIn || IsCheckedOut) && (IsCheckedIn && !IsCheckedOut); }
    }

    public bool ShowCheckIn
    {
        get { return !IsCheckedIn; }
    }

    public bool ShowCheckOut
    {
        get { return IsCheckedIn && !IsCheckedOut; }
    }

    /// <summary>
    /// Uses a 12-hour clock with an AM/PM designator from the current culture, so 14:05 shows as
    /// 02:05 PM; null shows as an empty string.
    /// </summary>
    public string CheckInDateFormatted
    {
        get
        {
            if (!CheckInDateTime.HasValue)
            {
                return string.Empty;
            }

            return CheckInDateTime.Value.ToString("MM/dd/yyyy hh:mm tt");
        }
    }

    public string CheckOutDateFormatted
    {
        get
        {
            if (!CheckOutDateTime.HasValue)
            {
                return string.Empty;
            }

            return CheckOutDateTime.Value.ToString("MM/dd/yyyy hh:mm tt");
        }
    }

    #endregion

    #region Constructor

    public ShiftDetailsViewModel(VelriBexService velriBexService,
                                 IConnectivity connectivity,
                                 ILogger<ShiftDetailsViewModel> logger)
    {
        this.velriBexService = velriBexService;
        this.connectivity = connectivity;
        this._logger = logger;

        // Each handler is an async lambda the messenger does not await, so its exceptions must be
        // caught inside the handler. Registering the same message type twice for one recipient
        // throws, so these registrations run once per instance.
        WeakReferenceMessenger.Default.Register<CheckInMessage>(this, async (r, m) => await OnCheckInMessageReceivedAsync(m));
        WeakReferenceMessenger.Default.Register<CheckOutMessage>(this, async (r, m) => await OnCheckOutMessageReceivedAsync(m));
        WeakReferenceMessenger.Default.Register<CancelShiftMessage>(this, async (r, m) => await OnCancelShiftMessageReceivedAsync(m));
    }

    #endregion

    #region Message Methods

    private async Task OnCheckInMessageReceivedAsync(CheckInMessage message)
    {
        // Ignores check-in messages tagged for other screens. It also ignores messages that arrive
        // while another operation holds IsBusy.
        if (message.Value.ScreenSource != ScreenSource.ShiftDetails || IsBusy) return;
        try
        {
            IsBusy = true;
            Analytics.TrackEvent("Check In");
            CheckInResponse response = await velriBexService.ShiftCheckIn(message.Value.ShiftId, message.Value.OrganizationId);
            if (response.IsSuccessful)
            {
                if (!string.IsNullOrWhiteSpace(response.Message))
                {
                    var toast = Toast.Make(response.Message, CommunityToolkit.Maui.Core.ToastDuration.Short);
                    await toast.Show();
                }
                // IsBusy must be cleared before the reload, because GetShiftDetails returns at
                // once while IsBusy is true and the new check-in state would never be fetched.
                IsBusy = false;
                WeakReferenceMessenger.Default.Send(new RefreshShiftsMessage(true));
                // Sent only on success, so on failure the popup is not told to close and the alert
                // appears over it.
                WeakReferenceMessenger.Default.Send(new CloseCheckInPopupMessage(true));
                await GetShiftDetails();
            }
            else
            {
                await Shell.Current.DisplayAlert("Unable to Check In", response.ErrorMessage, "OK");
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, nameof(OnCheckInMessageReceivedAsync));
        }
        finally
        {
            IsBusy = false;
        }
    }

    private async Task OnCheckOutMessageReceivedAsync(CheckOutMessage message)
    {
        // Same screen filter and busy guard as check-in, so only messages tagged ShiftDetails
        // reach the service.
        if (message.Value.ScreenSource != ScreenSource.ShiftDetails || IsBusy) return;
        try
        {
            IsBusy = true;
            Analytics.TrackEvent("Check Out");
            CheckOutResponse response = await velriBexService.ShiftCheckOut(message.Value.ShiftId, message.Value.OrganizationId);
            if (response.IsSuccessful)
            {
                if (!string.IsNullOrWhiteSpace(response.Message))
                {
                    var toast = Toast.Make(response.Message, CommunityToolkit.Maui.Core.ToastDuration.Short);
                    await toast.Show();
                }
                // Cleared for the same reason as in check-in: otherwise the following
                // GetShiftDetails call would see IsBusy and skip the reload.
                IsBusy = false;
                WeakReferenceMessenger.Default.Send(new RefreshShiftsMessage(true));
                WeakReferenceMessenger.Default.Send(new CloseCheckOutPopupMessage(true));
                await GetShiftDetails();
            }
            else
            {
                await Shell.Current.DisplayAlert("Unable to Check Out", response.ErrorMessage, "OK");
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, nameof(OnCheckOutMessageReceivedAsync));
        }
        finally
        {
            IsBusy = false;
        }
    }

    private async Task OnCancelShiftMessageReceivedAsync(CancelShiftMessage message)
    {
        // Unlike the check-in and check-out handlers, there is no ScreenSource filter here; any
        // CancelShiftMessage is handled while this instance is registered.
        if (IsBusy) return;
        try
        {
            IsBusy = true;
            Analytics.TrackEvent("Cancel Shift");
            CancelShiftResponse response = await velriBexService.CancelShift(message.Value.ShiftId, message.Value.OrganizationId);
            if (response.IsSuccessful)
            {
                if (!string.IsNullOrWhiteSpace(response.Message))
                {
                    var toast = Toast.Make(response.Message, CommunityToolkit.Maui.Core.ToastDuration.Short);
                    await toast.Show();
                }
                WeakReferenceMessenger.Default.Send(new RefreshShiftsMessage(true));
                WeakReferenceMessenger.Default.Send(new CloseCancelPopupMessage(true));
                // No reload on success: the shift is cancelled, so the page is left, and
                // GoBackAsync also drops this instance's message registrations.
                await GoBackAsync();
            }
            else
            {
                await Shell.Current.DisplayAlert("Unable to Cancel Shift", response.ErrorMessage, "OK");
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, nameof(OnCancelShiftMessageReceivedAsync));
        }
        finally
        {
            IsBusy = false;
        }
    }

    #endregion

    #region Query Attributes

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // The indexer throws KeyNotFoundException if the navigation omits the "Shift" key, and the
        // cast throws if the value is another type; SendMessageAsync passes the shift under the
        // same key name.
        Shift = (ShiftItemDto)query[nameof(Shift)];

        // Starts the load without awaiting it, so ApplyQueryAttributes returns before the details
        // arrive; the load catches its own exceptions.
        GetShiftDetails().ConfigureAwait(false);
    }

    #endregion

    #region Business Methods

    private async Task GetShiftDetails()
    {
        // A busy guard or a missing shift ends the call silently, with no alert and no reset of
        // IsRefreshing.
        if (IsBusy || Shift == null) return;

        try
        {
            // The connectivity check comes before IsBusy is set, but the early return still runs
            // the finally block, which clears IsBusy and IsRefreshing.
            if (connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await Shell.Current.DisplayAlert("No connectivity!", "Please check internet and try again.", "OK");
                return;
            }

            IsBusy = true;
            Analytics.TrackEvent("Shift Details");
            // Reads cached user settings rather than calling the server, so the organization name
            // can appear even if the details request fails.
            SetOrganizationName(Shift.OrganizationId);

            GetShiftDetailsResponse response = await velriBexService.GetShiftDetailsAsync(Shift.Id, Shift.OrganizationId);

            // These four assignments fire the notifications for the derived button flags and
            // formatted times.
            IsCheckedIn = response.IsCheckedIn;
            IsCheckedOut = response.IsCheckedOut;
            CheckInDateTime = response.CheckInDate;
            CheckOutDateTime = response.CheckOutDate;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, nameof(GetShiftDetails));
        }
        finally
        {
            IsBusy = false;
            IsRefreshing = false;
        }
    }

    [RelayCommand]
    public async Task CheckInAsync()
    {
        // Checks IsBusy but never sets it, so the finally block only clears flags another
        // operation may have set.
        if (IsBusy || Shift == null) return;
        try
        {
            if (connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await Shell.Current.DisplayAlert("No connectivity!", "Please check internet and try again.", "OK");
                return;
            }

            // The popup receives the shift and ScreenSource.ShiftDetails, the source value the
            // check-in message handler accepts.
            var popup = new ConfirmCheckInPopup(new PopupSizeConstants(DeviceDisplay.Current), Shift, ScreenSource.ShiftDetails);
            popup.VerticalOptions = Microsoft.Maui.Primitives.LayoutAlignment.Fill;
            popup.HorizontalOptions = Microsoft.Maui.Primitives.LayoutAlignment.End;

            var result = await Shell.Current.ShowPopupAsync(popup);
            // A dismissed popup gives null; any result other than a case-insensitive "yes"
            // returns. Nothing further happens in this method after a "yes".
            if (result == null || !result.ToString().Equals("yes", StringComparison.OrdinalIgnoreCase)) return;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, nameof(CheckInAsync));
        }
        finally
        {
            IsBusy = false;
            IsRefreshing = false;
        }
    }

    [RelayCommand]
    public async Task CheckOutAsync()
    {
        if (IsBusy || Shift == null) return;
        try
        {
            if (connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await Shell.Current.DisplayAlert("No connectivity!", "Please check internet and try again.", "OK");
                return;
            }

            // Carries ScreenSource.ShiftDetails for the same reason as the check-in popup, to
            // match the check-out handler's filter.
            var popup = new ConfirmCheckOutPopup(new PopupSizeConstants(DeviceDisplay.Current), Shift, ScreenSource.ShiftDetails);
            popup.VerticalOptions = Microsoft.Maui.Primitives.LayoutAlignment.Fill;
            popup.HorizontalOptions = Microsoft.Maui.Primitives.LayoutAlignment.End;

            var result = await Shell.Current.ShowPopupAsync(popup);
            if (result == null || !result.ToString().Equals("yes", StringComparison.OrdinalIgnoreCase)) return;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, nameof(CheckOutAsync));
        }
        finally
        {
            IsBusy = false;
            IsRefreshing = false;
        }
    }

    [RelayCommand]
    public async Task SendMessageAsync()
    {
        // There is no busy or connectivity check here; the shift is forwarded under the same
        // "Shift" key that ApplyQueryAttributes reads.
        if (Shift == null) return;

        await Shell.Current.GoToAsync("SendMessagePage", true, new Dictionary<string, object>
        {
            { nameof(Shift), Shift }
        });
    }

    [RelayCommand]
    public async Task CancelShiftAsync()
    {
        if (IsBusy || Shift == null) return;
        try
        {
            if (connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await Shell.Current.DisplayAlert("No connectivity!", "Please check internet and try again.", "OK");
                return;
            }

            // This popup takes no ScreenSource, which matches the cancel handler accepting
            // messages from any source.
            var popup = new ConfirmCancelPopup(new PopupSizeConstants(DeviceDisplay.Current), Shift);
            popup.VerticalOptions = Microsoft.Maui.Primitives.LayoutAlignment.Fill;
            popup.HorizontalOptions = Microsoft.Maui.Primitives.LayoutAlignment.End;

            var result = await Shell.Current.ShowPopupAsync(popup);
            if (result == null || !result.ToString().Equals("yes", StringComparison.OrdinalIgnoreCase)) return;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, nameof(CancelShiftAsync));
        }
        finally
        {
            IsBusy = false;
            IsRefreshing = false;
        }
    }

    [RelayCommand]
    public async Task GoBackAsync()
    {
        // Without these calls the messenger would keep delivering matching messages to this
        // instance until it is collected, and a handler could act on a page that is no longer
        // shown.
        WeakReferenceMessenger.Default.Unregister<CheckInMessage>(this);
        WeakReferenceMessenger.Default.Unregister<CheckOutMessage>(this);
        WeakReferenceMessenger.Default.Unregister<CancelShiftMessage>(this);

        // ".." pops one level off the Shell navigation stack, with animation.
        await Shell.Current.GoToAsync("..", true);
    }

    private void SetOrganizationName(int organizationId)
    {
        var settings = velriBexService.GetUserSettings();
        // A null settings object, a null organization list or no matching id each yield null, and
        // List.Find returns null when nothing matches.
        var organization = settings?.Organizations?.Find(o => o.Id == organizationId);
        // When no name is found, the previous OrganizationName is kept rather than cleared.
        if (organization?.Name != null)
        {
            OrganizationName = organization.Name;
        }
    }

    #endregion
}
