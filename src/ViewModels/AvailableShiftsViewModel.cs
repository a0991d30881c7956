/*
 * Drives a screen that lists open shifts for one organization and lets the user search, filter by
 * date, re-sort, open details and confirm adding a shift. Navigation supplies the organization id,
 * which triggers the first fetch; each fetch fills Shifts from the service and copies it into
 * OriginalShifts as the master list. Search text, the applied date and the sort order are then
 * re-applied to that master list by GetShiftsWithFilters without refetching. Messenger messages
 * trigger a refetch or carry out an add, and IsBusy blocks overlapping fetches and adds.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.AppCenter.Analytics;
using Microsoft.Extensions.Logging;
using System.Collections.ObjectModel;
using NorneLin.Messages;
using NorneLin.Models;
using NorneLin.Models.Response;
using NorneLin.Models.VelriBex;
using NorneLin.Services;
using NorneLin.Views.Popups;

namespace NorneLin.ViewModels;
public partial class AvailableShiftsViewModel : BaseViewModel, IQueryAttributable
{
    private readonly VelriBexService velriBexService;
    private readonly IConnectivity connectivity;
    private readonly ILogger<AvailableShiftsViewModel> _logger;

    [ObservableProperty]
    bool isRefreshing;
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HideFilters))]
    [NotifyPropertyChangedFor(nameof(ShowFilterIcon))]
    bool showFilters;
    /// <summary>
    /// Bound to the date picker; the list only reacts once DateSelected copies it into
    /// SelectedDateFilter.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowFilterIcon))]
    DateTime? selectedDate = null;
    DateTime? SelectedDateFilter = null;
    /// <summary>
    /// Both picker bounds are computed once, when the view model is created, so they cover today to
    /// twelve months ahead from that moment.
    /// </summary>
    [ObservableProperty]
    DateTime minDate = DateTime.Today;
    [ObservableProperty]
    DateTime maxDate = DateTime.Today.AddMonths(12);
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowFilterIcon))]
    string searchText = string.Empty;
    [ObservableProperty]
    int organizationId;
    [ObservableProperty]
    string organizationName;

    public string PageHeader { get => "Available Shifts"; }
    public string SearchLabel { get => "Search"; }
    public string ClearLabel { get => "Clear"; }
    public string SearchByDateLabel { get => "Search by Date:"; }

    public bool HideFilters { get => !ShowFilters; }
    /// <summary>
    /// Shows the filter icon when the filter panel is closed but a date or search text is still
    /// set, so the user can tell the list is narrowed.
    /// </summary>
    public bool ShowFilterIcon { get => !ShowFilters && (SelectedDate is not null || !string.IsNullOrEmpty(SearchText)); }

    private SortShiftsBy SortShiftsBy { get; set; }

    /// <summary>
    /// Shifts is the filtered, sorted list the view binds to, while OriginalShifts holds every
    /// shift from the last fetch so filters can be reapplied or cleared without another call.
    /// </summary>
    public ObservableCollection<AvailableShiftsDto> Shifts { get; } = [];
    private List<AvailableShiftsDto> OriginalShifts { get; } = [];

    public AvailableShiftsViewModel(VelriBexService velriBexService, IConnectivity connectivity, ILogger<AvailableShiftsViewModel> logger)
    {
        this.velriBexService = velriBexService;
        this.connectivity = connectivity;
        _logger = logger;
        SearchText = string.Empty;
        // These registrations stay active until GoBackAsync unregisters them.
        WeakReferenceMessenger.Default.Register<RefreshAvailableShiftsMessage>(this, async (r, m) => await OnRefreshShiftsMessageReceivedAsync(m));
        WeakReferenceMessenger.Default.Register<AddShiftMessage>(this, async (r, m) => await OnAddShiftMessageReceivedAsync(m));
    }
    private async Task OnAddShiftMessageReceivedAsync(AddShiftMessage message)
    {
        // Messages raised for another screen are ignored, as are any that arrive while a fetch or
        // add is running.
        if(message.Value.ScreenSource != ScreenSource.AvailableShifts || IsBusy)
        {
            return;
        }

        Analytics.TrackEvent("Add Shift");
        AddShiftResponse addResult = await velriBexService.AddShift(message.Value.ShiftId, message.Value.OrganizationId);
        if (addResult.IsSuccessful)
        {
            if (!string.IsNullOrWhiteSpace(addResult.Message))
            {
                ToastDuration duration = ToastDuration.Short;
                double fontSize = 14;
                var toast = Toast.Make(addResult.Message, duration, fontSize);
                await toast.Show();
            }
            // On success the add popup is told to close, and IsBusy is cleared first so the
            // refetch below passes its busy guard.
            WeakReferenceMessenger.Default.Send(new CloseAddShiftPopupMessage(true));
            IsBusy = false;
            await GetAvailableShiftsAsync();
        }
        else
        {
            // On failure no close message is sent and the list is not refetched.
            await Shell.Current.DisplayAlert("Unable to Add Shift", addResult.ErrorMessage, "OK");
        }
    }
    async Task OnRefreshShiftsMessageReceivedAsync(RefreshAvailableShiftsMessage message)
    {
        if (message.Value)
        {
            await GetAvailableShiftsAsync();
        }
    }

    [RelayCommand]
    public async Task GetAvailableShiftsAsync()
    {
        // Guards against overlapping fetches, for example pull-to-refresh firing while a
        // message-triggered refresh is still running.
        if (IsBusy)
        {
            return;
        }

        try
        {
            // Without internet the method returns before touching either list, so the shifts
            // already shown stay in place.
            if (connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await Shell.Current.DisplayAlert("No connectivity!", "Please check internet and try again.", "OK");
                return;
            }

            IsBusy = true;
            Analytics.TrackEvent("Get Available Shifts");

            // Both lists are cleared so the finally block rebuilds OriginalShifts from this fetch
            // rather than keeping stale shifts.
            if(Shifts.Count > 0)
            {
                Shifts.Clear();
            }
            if (OriginalShifts.Count > 0)
            {
                OriginalShifts.Clear();
            }

            bool showEventName = false;
            // If the organization is not found, showEventName stays false and event names are
            // hidden for every shift.
            OrganizationDto organization = velriBexService.GetOrganization(OrganizationId);
            if (organization is not null)
            {
                showEventName = organization.Settings.DisplayEventName == 1;
            }

            GetAvailableShiftsResponse response = await velriBexService.GetAvailableShiftsAsync(OrganizationId);
            if (response?.Shifts != null)
            {
                // Each shift is stamped with the organization's event-name setting as it is added,
                // in begin-time order.
                foreach (AvailableShiftsDto shift in response.Shifts.OrderBy(s => s.BeginDateTime))
                {
                    shift.ShowEventName = showEventName;
                    Shifts.Add(shift);
                }
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, nameof(GetAvailableShiftsAsync));
        }
        finally
        {
            // OriginalShifts is rebuilt from Shifts once the fetch has cleared it; an early return
            // keeps the loaded master list, and on error it ends up empty and the filter step
            // below leaves the list as is.
            if (OriginalShifts.Count == 0)
            {
                OriginalShifts.AddRange(Shifts);
            }
            GetShiftsWithFilters();
            IsBusy = false;
            IsRefreshing = false;
        }
    }

    [RelayCommand]
    public void SearchTextChanged()
    {
        GetShiftsWithFilters();
    }
    private void GetShiftsWithFilters()
    {
        // With no master list, Shifts is left untouched rather than cleared.
        if(OriginalShifts.Count == 0)
        {
            return;
        }

        Shifts.Clear();
        List<AvailableShiftsDto> sortedShifts;

        // The Date value and any value without a case fall to the default branch, which orders by
        // begin time.
        switch (SortShiftsBy)
        {
            case SortShiftsBy.Location:
                sortedShifts = OriginalShifts.OrderBy(s => s.LocationName).ToList();
                break;
            case SortShiftsBy.Job:
                sortedShifts = OriginalShifts.OrderBy(s => s.JobName).ToList();
                break;
            default:
                sortedShifts = OriginalShifts.OrderBy(s => s.BeginDateTime).ToList();
                break;
        }

        foreach (AvailableShiftsDto shift in sortedShifts)
        {
            bool includeShift = true;
            // Only calendar dates are compared, so a shift at 21:00 matches a filter for that day.
            // When a date filter is set, a shift with no begin time is excluded.
            if (SelectedDateFilter is not null && shift.BeginDateTime?.Date != SelectedDateFilter?.Date)
            {
                includeShift = false;
            }

            if (includeShift && !string.IsNullOrWhiteSpace(SearchText))
            {
                // Case-insensitive substring match on job or location, so "ware" keeps a shift
                // whose location is "Warehouse B".
                includeShift = (shift.JobName.IndexOf(SearchText, StringComparison.OrdinalIgnoreCase) >= 0)
                            || (shift.LocationName.IndexOf(SearchText, StringComparison.OrdinalIgnoreCase) >= 0);
            }

            if (includeShift)
            {
                Shifts.Add(shift);
            }
        }
    }

    [RelayCommand]
    private async Task GoToDetails(AvailableShiftsDto shiftItem)
    {
        if (shiftItem is null)
            return;

        // The details page receives the selected shift under the "Shift" key.
        await Shell.Current.GoToAsync("AvailableShiftDetailsPage", true, new Dictionary<string, object>
        {
            {"Shift", shiftItem }
        });
    }

    [RelayCommand]
    public async Task AddShiftAsync(AvailableShiftsDto shiftItem)
    {
        // The method only shows the confirmation popup and does not call the add service itself.
        if (IsBusy || shiftItem is null)
        {
            return;
        }

        try
        {
            if (connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                await Shell.Current.DisplayAlert("No connectivity!", "Please check internet and try again.", "OK");
                return;
            }

            ConfirmAddShiftPopup popup = new(new PopupSizeConstants(DeviceDisplay.Current), shiftItem)
            {
                VerticalOptions = Microsoft.Maui.Primitives.LayoutAlignment.Fill,
                HorizontalOptions = Microsoft.Maui.Primitives.LayoutAlignment.End
            };
            var popupResult = await Shell.Current.ShowPopupAsync(popup);
            if (popupResult is not null && popupResult.ToString().Equals("yes", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, nameof(AddShiftAsync));
        }
        finally
        {
            IsBusy = false;
            IsRefreshing = false;
        }
    }

    [RelayCommand]
    public void ShowFilter()
    {
        ShowFilters = !ShowFilters;
    }

    [RelayCommand]
    public void DateSelected()
    {
        // Applying the date here, not on every picker change, means the list changes only when
        // this command runs.
        SelectedDateFilter = SelectedDate;
        GetShiftsWithFilters();
    }

    [RelayCommand]
    public async Task ResetFiltersAsync()
    {
        // Clears every filter and the sort, then refetches, which is skipped while another fetch
        // or add is running.
        SelectedDate = null;
        SelectedDateFilter = null;
        SearchText = string.Empty;
        SortShiftsBy = SortShiftsBy.Date;
        await GetAvailableShiftsAsync();
    }

    [RelayCommand]
    public async Task ShowAllAsync()
    {
        // Also closes the filter panel before the reset.
        ShowFilters = false;
        await ResetFiltersAsync();
    }

    [RelayCommand]
    public async Task GoBackAsync()
    {
        // Unregistering before leaving stops this instance from handling refresh or add messages
        // sent after the page is gone.
        WeakReferenceMessenger.Default.Unregister<RefreshAvailableShiftsMessage>(this);
        WeakReferenceMessenger.Default.Unregister<AddShiftMessage>(this);
        await Shell.Current.GoToAsync("..", true);
    }

    [RelayCommand]
    public async Task ShowSortOptionsAsync()
    {
        try
        {
            SortShiftsPopup popup = new(new PopupSizeConstants(DeviceDisplay.Current), SortShiftsBy, ShiftsPageType.Available)
            {
                VerticalOptions = Microsoft.Maui.Primitives.LayoutAlignment.Fill,
                HorizontalOptions = Microsoft.Maui.Primitives.LayoutAlignment.End
            };
            var popupResult = await Shell.Current.ShowPopupAsync(popup);
            // The popup returns a label string, and "no" means cancelled. "Job name" and "Location
            // name" must match exactly, and any other label sorts by date.
            if (popupResult is not null && !popupResult.ToString().Equals("no", StringComparison.OrdinalIgnoreCase))
            {
                if(popupResult.ToString() == "Job name")
                {
                    SortShiftsBy = SortShiftsBy.Job;
                }
                else if(popupResult.ToString() == "Location name")
                {
                    SortShiftsBy = SortShiftsBy.Location;
                }
                else
                {
                    SortShiftsBy = SortShiftsBy.Date;
                }
                // Re-sorts from the master list, so current search and date filters are kept and
                // no refetch happens.
                GetShiftsWithFilters();
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, nameof(ShowSortOptionsAsync));
        }
    }

    public void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // A missing key or a value that is not an int makes this line throw.
        OrganizationId = (int)query["OrganizationId"];
        SetOrganizationName(OrganizationId);
        // The first load happens only when the list is empty, so returning to the page keeps its
        // current list. The fetch is started but not awaited.
        if (Shifts.Count == 0)
        {
            GetAvailableShiftsAsync().ConfigureAwait(false);
        }
    }
    private void SetOrganizationName(int organizationId)
    {
        // The name comes from the cached user settings, and OrganizationName stays unchanged when
        // the organization or its name is not found.
        UserSettings? settings = velriBexService.GetUserSettings();
        OrganizationDto organization = settings?.Organizations?.Find(o => o.Id == organizationId);
        if (organization?.Name is not null)
        {
            OrganizationName = organization.Name;
        }
    }
}
