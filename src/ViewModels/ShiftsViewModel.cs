/*
 * Shows one organization's shifts. ApplyQueryAttributes reads the organization id from navigation,
 * sets the organization name and loads shifts if none are shown. GetShiftsAsync fetches shifts
 * from the service into Shifts and copies them into OriginalShifts, the unfiltered master list.
 * GetShiftsWithFilters then rebuilds Shifts from that master list using the sort key, the
 * committed date and the search text. The check-in and check-out commands only open a confirmation
 * popup. The service call runs later, when a CheckInMessage or CheckOutMessage tagged with the
 * Shifts screen arrives through the messenger, and the list is then reloaded. IsBusy is shared by
 * loading, check-in and check-out to keep them from overlapping.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;
using NorneLin.Messages;
using NorneLin.Models;
using NorneLin.Models.Response;
using NorneLin.Models.VelriBex;
using NorneLin.Services;
using NorneLin.Views.Popups;
using Microsoft.Extensions.Logging;
using Microsoft.AppCenter.Analytics;
using CommunityToolkit.Mvvm.Messaging;

namespace NorneLin.ViewModels
{
    public partial class ShiftsViewModel : BaseViewModel, IQueryAttributable
    {
        /// <summary>
        /// Supplies organizations, user settings and shifts, and performs the check-in and
        /// check-out calls; every network request in this class goes through it.
        /// </summary>
        private readonly VelriBexService velriBexService;
        private readonly IConnectivity connectivity;
        private readonly ILogger<ShiftsViewModel> _logger;

        [ObservableProperty]
        private bool isRefreshing;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(HideFilters))]
        [NotifyPropertyChangedFor(nameof(ShowFilterIcon))]
        private bool showFilters;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(ShowFilterIcon))]
        private DateTime? selectedDate;

        /// <summary>
        /// The date the list is actually filtered by. SelectedDate follows the picker, but this
        /// copy changes only in DateSelected and ResetFiltersAsync, so picking a date without the
        /// DateSelected command leaves the list unchanged.
        /// </summary>
        private DateTime? SelectedDateFilter;

        [ObservableProperty]
        private DateTime minDate;

        [ObservableProperty]
        private DateTime maxDate;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(ShowFilterIcon))]
        private string searchText;        

        [ObservableProperty]
        private int organizationId;

        [ObservableProperty]
        private string organizationName;

        public string PageHeader { get => "My Shifts"; }
        public string SearchLabel { get => "Search"; }
        public string ClearLabel { get => "Clear"; }
        public string SearchByDateLabel { get => "Search by Date:"; }

        public ObservableCollection<ShiftItemDto> Shifts { get; } = new();
        /// <summary>
        /// Unfiltered master list that every filter or sort pass rebuilds Shifts from; after each
        /// load Shifts holds only a filtered, sorted view of it.
        /// </summary>
        private List<ShiftItemDto> OriginalShifts { get; } = new();

        public bool HideFilters { get => !ShowFilters; }
        /// <summary>
        /// Uses SelectedDate rather than SelectedDateFilter, so the icon appears as soon as a date
        /// is picked, even before that date is applied.
        /// </summary>
        public bool ShowFilterIcon { get => !ShowFilters && (SelectedDate != null || !string.IsNullOrEmpty(SearchText)); }

        /// <summary>
        /// Keeps the enum's default value until the sort popup or ResetFiltersAsync sets it; any
        /// value other than Location or Job sorts by begin time.
        /// </summary>
        private SortShiftsBy SortShiftsBy { get; set; }

        public ShiftsViewModel(VelriBexService velriBexService, 
                               IConnectivity connectivity, 
                               ILogger<ShiftsViewModel> logger)
        {
            this.velriBexService = velriBexService;
            this.connectivity = connectivity;
            _logger = logger;

            SelectedDate = null;
            SelectedDateFilter = null;
            MinDate = DateTime.Today;
            MaxDate = DateTime.Today.AddMonths(12);
            SearchText = string.Empty;

            // The messenger does not await these async lambdas. The handlers stay registered until
            // GoBackAsync unregisters them.
            WeakReferenceMessenger.Default.Register<CheckInMessage>(this, async (r, m) => await OnCheckInMessageReceivedAsync(m));
            WeakReferenceMessenger.Default.Register<CheckOutMessage>(this, async (r, m) => await OnCheckOutMessageReceivedAsync(m));
            WeakReferenceMessenger.Default.Register<RefreshShiftsMessage>(this, async (r, m) => await OnRefreshShiftsMessageReceivedAsync(m));
        }

        private async Task OnRefreshShiftsMessageReceivedAsync(RefreshShiftsMessage message)
        {
            // Reloads only when the message carries true.
            if (message.Value == true)
            {
                await GetShiftsAsync();
            }
        }

        private async Task OnCheckInMessageReceivedAsync(CheckInMessage message)
        {
            // A message arriving while a load or another check-in is running is dropped, not
            // queued. Messages tagged with another screen are ignored here.
            if (IsBusy || message.Value.ScreenSource != ScreenSource.Shifts)
            {
                return;
            }

            try
            {
                IsBusy = true;

                Analytics.TrackEvent("Check In");

                CheckInResponse response = await velriBexService.ShiftCheckIn(message.Value.ShiftId, message.Value.OrganizationId);

                if (response.IsSuccessful)
                {
                    if (!string.IsNullOrWhiteSpace(response.Message))
                    {
                        await Toast.Make(response.Message).Show();
                    }

                    // Sent only on success; on failure no close message goes out and the alert
                    // below is shown instead.
                    WeakReferenceMessenger.Default.Send(new CloseCheckInPopupMessage(true)); // close popup

                    // Cleared before reloading because GetShiftsAsync returns at once while IsBusy
                    // is true; the finally clears it again.
                    IsBusy = false;

                    // Refresh shifts list
                    await GetShiftsAsync();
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
            if (IsBusy || message.Value.ScreenSource != ScreenSource.Shifts)
            {
                return;
            }

            try
            {
                IsBusy = true;

                Analytics.TrackEvent("Check Out");

                CheckOutResponse response = await velriBexService.ShiftCheckOut(message.Value.ShiftId, message.Value.OrganizationId);

                if(response.IsSuccessful)
                {
                    if(!string.IsNullOrWhiteSpace(response.Message))
                    {
                        await Toast.Make(response.Message).Show();
                    }

                    WeakReferenceMessenger.Default.Send(new CloseCheckOutPopupMessage(true)); // close popup

                    // Same ordering as check-in: IsBusy must be false before GetShiftsAsync, or
                    // the reload is skipped.
                    IsBusy = false;

                    // Refresh shifts list
                    await GetShiftsAsync();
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

        [RelayCommand]
        public async Task GetShiftsAsync()
        {
            // An overlapping call returns here, before the try, so the finally does not run and
            // filters are not reapplied.
            if (IsBusy)
            {
                return;
            }

            try
            {
                // Returning here skips the clears below. The finally then finds OriginalShifts
                // still filled and only reapplies the filters to the existing data.
                if (connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    await Shell.Current.DisplayAlert("No connectivity!", "Please check internet and try again.", "OK");
                    return;
                }

                IsBusy = true;

                Analytics.TrackEvent("Get Shifts");

                // Both lists are emptied so the finally refills the master copy from this fetch.
                // If the fetch throws or returns no shifts, both stay empty and the page shows
                // nothing.
                if (Shifts.Count > 0)
                {
                    Shifts.Clear();
                }

                if(OriginalShifts.Count > 0)
                {
                    OriginalShifts.Clear();
                }

                bool showEventName = false;
                OrganizationDto organization = velriBexService.GetOrganization(OrganizationId);

                if (organization != null)
                {
                    // A missing organization leaves event names hidden; otherwise a setting of
                    // exactly 1 shows them on every shift in this load.
                    showEventName = organization.Settings.DisplayEventName == 1;
                }

                GetShiftsResponse response = await velriBexService.GetShiftsAsync(OrganizationId);               

                if (response?.Shifts != null)
                {
                    // Begin-time order is only the initial order; GetShiftsWithFilters re-sorts
                    // the master copy by SortShiftsBy right after this.
                    foreach(ShiftItemDto shift in response.Shifts.OrderBy(s => s.BeginDateTime))
                    {
                        shift.ShowEventName = showEventName;
                        Shifts.Add(shift);
                    }                    
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, nameof(GetShiftsAsync));
            }
            finally
            {                
                // OriginalShifts is the unfiltered master copy; it must be filled before
                // GetShiftsWithFilters, which returns early when it is empty and would otherwise
                // leave Shifts unfiltered. An early return keeps the master copy already loaded.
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

        /// <summary>
        /// Rebuilds Shifts from OriginalShifts: it sorts by the chosen key, then keeps a shift only
        /// if it passes the committed date and the search text. Example: with SelectedDateFilter on
        /// 5 March and SearchText "park", a shift beginning 5 March 18:00 titled "Central Park" is
        /// kept, and one on 6 March is dropped. One titled "Library" is kept only if its
        /// Opportunity contains "park" in any letter case.
        /// </summary>
        private void GetShiftsWithFilters()
        {
            if (OriginalShifts.Count == 0)
            {
                return;
            }

            Shifts.Clear();

            // OrderBy is stable, so shifts with equal titles or opportunities keep their
            // master-list order; the Location sort uses Title.
            List<ShiftItemDto> sortedShifts = SortShiftsBy switch
            {
                SortShiftsBy.Location => OriginalShifts.OrderBy(s => s.Title).ToList(),
                SortShiftsBy.Job => OriginalShifts.OrderBy(s => s.Opportunity).ToList(),
                _ => OriginalShifts.OrderBy(s => s.BeginDateTime).ToList(),
            };

            foreach (ShiftItemDto shift in sortedShifts)
            {
                var isMatch = true;

                // Only the date part is compared. A shift with no BeginDateTime fails whenever a
                // date filter is set, because its null never equals a date.
                if (SelectedDateFilter != null && shift.BeginDateTime?.Date != SelectedDateFilter.Value.Date)
                {
                    isMatch = false;
                }

                // Whitespace-only search text counts as no search and keeps every shift that
                // passed the date check.
                if (isMatch && !string.IsNullOrWhiteSpace(SearchText))
                {
                    isMatch = (shift.Title != null && shift.Title.IndexOf(SearchText, StringComparison.OrdinalIgnoreCase) >= 0) ||
                              (shift.Opportunity != null && shift.Opportunity.IndexOf(SearchText, StringComparison.OrdinalIgnoreCase) >= 0);
                }

                if (isMatch)
                {
                    Shifts.Add(shift);
                }
            }
        }

        [RelayCommand]
        private async Task GoToDetails(ShiftItemDto shiftItem)
        {
            if (shiftItem == null)
                return;

            // The shift object itself is passed under the "Shift" key for the details page to read
            // from its query.
            await Shell.Current.GoToAsync("ShiftDetailsPage", true, new Dictionary<string, object>
            {
                ["Shift"] = shiftItem
            });
        }

        [RelayCommand]
        public async Task CheckInAsync(ShiftItemDto shiftItem)
        {
            if (IsBusy || shiftItem == null)
                return;

            try
            {
                if (connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    await Shell.Current.DisplayAlert("No connectivity!", "Please check internet and try again.", "OK");
                    return;
                }

                // ScreenSource.Shifts is the tag OnCheckInMessageReceivedAsync requires before it
                // handles a check-in message.
                var popup = new ConfirmCheckInPopup(new PopupSizeConstants(DeviceDisplay.Current), shiftItem, ScreenSource.Shifts)
                {
                    VerticalOptions = Microsoft.Maui.Primitives.LayoutAlignment.Fill,
                    HorizontalOptions = Microsoft.Maui.Primitives.LayoutAlignment.End
                };

                var result = await Shell.Current.ShowPopupAsync(popup);

                if (result == null || !string.Equals(result.ToString(), "yes", StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, nameof(CheckInAsync));
            }
            finally
            {
                IsBusy = false;
            }
        }

        [RelayCommand]
        public async Task CheckOutAsync(ShiftItemDto shiftItem)
        {
            if (IsBusy || shiftItem == null)
                return;

            try
            {
                if (connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    await Shell.Current.DisplayAlert("No connectivity!", "Please check internet and try again.", "OK");
                    return;
                }

                // Same Shifts tag as check-in, matched by OnCheckOutMessageReceivedAsync.
                var popup = new ConfirmCheckOutPopup(new PopupSizeConstants(DeviceDisplay.Current), shiftItem, ScreenSource.Shifts)
                {
                    VerticalOptions = Microsoft.Maui.Primitives.LayoutAlignment.Fill,
                    HorizontalOptions = Microsoft.Maui.Primitives.LayoutAlignment.End
                };

                var result = await Shell.Current.ShowPopupAsync(popup);

                if (result == null || !string.Equals(result.ToString(), "yes", StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, nameof(CheckOutAsync));
            }
            finally
            {
                IsBusy = false;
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
            // Commits the picked date so it starts filtering; until this point only SelectedDate
            // had changed.
            SelectedDateFilter = SelectedDate;
            GetShiftsWithFilters();
        }

        [RelayCommand]
        public async Task ResetFiltersAsync()
        {
            SelectedDate = null;
            SelectedDateFilter = null;
            SearchText = string.Empty;
            // Clears both filters and the sort, then reloads from the service rather than just
            // refiltering. If a load is already running, the reload is skipped and the list keeps
            // its old filtering until the next pass.
            SortShiftsBy = SortShiftsBy.Date;

            await GetShiftsAsync();
        }

        [RelayCommand]
        public async Task ShowAllAsync()
        {
            // Filters stay set, so the reloaded list is still filtered by the committed date and
            // search text.
            ShowFilters = false;
            await GetShiftsAsync();
        }

        [RelayCommand]
        public async Task GoBackAsync()
        {
            // Unregistered before leaving so this view model stops reacting to check-in, check-out
            // and refresh messages once the page is popped.
            WeakReferenceMessenger.Default.Unregister<CheckInMessage>(this);
            WeakReferenceMessenger.Default.Unregister<CheckOutMessage>(this);
            WeakReferenceMessenger.Default.Unregister<RefreshShiftsMessage>(this);
            await Shell.Current.GoToAsync("..", true);
        }

        [RelayCommand]
        public async Task ShowSortOptionsAsync()
        {
            try
            {
                var popup = new SortShiftsPopup(new PopupSizeConstants(DeviceDisplay.Current), SortShiftsBy, ShiftsPageType.MyShifts)
                {
                    VerticalOptions = Microsoft.Maui.Primitives.LayoutAlignment.Fill,
                    HorizontalOptions = Microsoft.Maui.Primitives.LayoutAlignment.End
                };

                var result = await Shell.Current.ShowPopupAsync(popup);

                // "no" keeps the current sort. "Job name" sorts by Opportunity, "Location name" by
                // Title, and any other result falls back to date order.
                if (result != null && !string.Equals(result.ToString(), "no", StringComparison.OrdinalIgnoreCase))
                {
                    if (result.ToString() == "Job name")
                    {
                        SortShiftsBy = SortShiftsBy.Job;
                    }
                    else if (result.ToString() == "Location name")
                    {
                        SortShiftsBy = SortShiftsBy.Location;
                    }
                    else
                    {
                        SortShiftsBy = SortShiftsBy.Date;
                    }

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
            // Requires an "OrganizationId" entry holding a boxed int; a missing key or any other
            // type throws here.
            OrganizationId = (int)query["OrganizationId"];

            SetOrganizationName(OrganizationId);

            // Loads only while the list is empty, so returning with shifts already shown does not
            // refetch, while an empty result triggers a fetch each time.
            if (Shifts.Count == 0)
            {
                // The task is not awaited, so the load continues on its own after this method
                // returns; its errors are caught inside GetShiftsAsync.
                GetShiftsAsync().ConfigureAwait(false);
            }
        }

        private void SetOrganizationName(int organizationId)
        {
            var settings = velriBexService.GetUserSettings();
            // Null settings or a null organization list yield null here, and an unknown id leaves
            // OrganizationName at its previous value.
            OrganizationDto organization = settings?.Organizations?.Find(o => o.Id == organizationId);
            if (organization?.Name != null)
            {
                OrganizationName = organization.Name;
            }
        }
    }
}
