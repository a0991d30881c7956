using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Text.RegularExpressions;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using NorneLin.Models;
using NorneLin.Resources.Languages;
using Microsoft.Maui.Graphics;

namespace NorneLin.ViewModels;

public partial class ShiftsViewModel : BaseViewModel
{
    public const string ViewShiftsFromOrganizationPageMessage = "ViewShiftsFromOrganizationPageMessage";
    public const string ShowSortOptionsPageMessage = "ShowSortOptionsPageMessage";

    readonly DortaRioApi _apiService;

    [ObservableProperty]
    double width;

    [ObservableProperty]
    double height;

    [ObservableProperty]
    Organization organization;

    [ObservableProperty]
    ObservableCollection<Shift> shifts = new();

    [NotifyCanExecuteChangedFor(nameof(DateSelectedCommand))]
    [NotifyCanExecuteChangedFor(nameof(ResetFiltersCommand))]
    [NotifyPropertyChangedFor(nameof(PageHeader))]
    [ObservableProperty]
    DateTime selectedDate;

    [ObservableProperty]
    [NotifyCanExecuteChangedFor(nameof(GetShiftsCommand))]
    [NotifyCanExecuteChangedFor(nameof(ClearSearchTextCommand))]
    [NotifyPropertyChangedFor(nameof(PageHeader))]
    string searchText;
    partial void OnSearchTextChanged(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            ShowFilterIcon = true;
        }
    }

    [ObservableProperty]
    string pageHeader;

    [ObservableProperty]
    DateTime minDate;

    [ObservableProperty]
    DateTime maxDate;

    [ObservableProperty]
    double toolbarFontSize;

    [ObservableProperty]
    bool showCommunityLocal;

    [ObservableProperty]
    bool showFilters;

    [ObservableProperty]
    bool showFilterIcon = true;

    public ShiftsViewModel(DortaRioApi apiService)
    {
        _apiService = apiService;
        try
        {
            // Listens on the page-message channel: an organization opened elsewhere clears the
            // search text and the list, then reloads with the refresh flag set. The reload is
            // skipped while busy or when SelectedDate is before today.
            WeakReferenceMessenger.Default.Register<ShiftsViewModel, Organization, string>(this, ViewShiftsFromOrganizationPageMessage, (r, m) =>
            {
                r.Organization = m;
                r.SearchText = string.Empty;
                r.Shifts = new ObservableCollection<Shift>();
                if (GetShiftsCommand.CanExecute(true))
                    _ = GetShiftsCommand.ExecuteAsync(true);
                else
                    return;
            });
            // The message value is ignored; the current URI picks which page the sort request goes
            // to.
            WeakReferenceMessenger.Default.Register<ShiftsViewModel, string, string>(this, ShowSortOptionsPageMessage, (r, m) =>
            {
                ShowSortOptions();
            });

            ToolbarFontSize = 15;
            PageHeader = string.Empty;
            MinDate = DateTime.Today;
            MaxDate = DateTime.Today.AddDays(30);
            SelectedDate = DateTime.Today;
            // The stored preference holds "my organizations", so community mode is its negation;
            // on first run it defaults to false, which shows community organizations.
            ShowCommunityLocal = !Preferences.Default.Get("IsMyOrgs", false);

            // The size is read from MainPage both on each display change and once now. That needs
            // Application.Current.MainPage to be set; if it is not, the exception lands in the
            // catch below.
            DeviceDisplay.Current.MainDisplayInfoChanged += (_, _) => OnDeviceDisplayInfoChanged();
            OnDeviceDisplayInfoChanged();
        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex);
            _ = Toast.Make($"Unable to get current location: {ex.Message}", ToastDuration.Long).Show();
        }
    }

    /// <summary>
    /// Registers each listener again only when it is missing, so calling this more than once never
    /// adds a duplicate handler.
    /// </summary>
    [RelayCommand]
    void RegisterListeners()
    {
        if (!WeakReferenceMessenger.Default.IsRegistered<Organization, string>(this, ViewShiftsFromOrganizationPageMessage))
        {
            WeakReferenceMessenger.Default.Register<ShiftsViewModel, Organization, string>(this, ViewShiftsFromOrganizationPageMessage, (r, m) =>
            {
                r.Organization = m;
                r.SearchText = string.Empty;
                r.Shifts = new ObservableCollection<Shift>();
                if (GetShiftsCommand.CanExecute(true))
                    _ = GetShiftsCommand.ExecuteAsync(true);
                else
                    return;
            });
        }
        if (!WeakReferenceMessenger.Default.IsRegistered<string, string>(this, ShowSortOptionsPageMessage))
            WeakReferenceMessenger.Default.Register<ShiftsViewModel, string, string>(this, ShowSortOptionsPageMessage, (r, m) =>
            {
                ShowSortOptions();
            });
    }

    void OnDeviceDisplayInfoChanged()
    {
        var orientation = DeviceDisplay.Current.MainDisplayInfo.Orientation;
        if (orientation == DisplayOrientation.Portrait)
        {
            Width = Application.Current.MainPage.Width;
            Height = Application.Current.MainPage.Height;
        }
        else
        {
            Height = Application.Current.MainPage.Height;
            Width = Application.Current.MainPage.Width;
        }
    }

    [RelayCommand(CanExecute = nameof(CanExecute))]
    async Task GoBack()
    {
        SearchText = string.Empty;
        await Shell.Current.GoToAsync($"..?refresh={DateTime.Now:MMddyyyyhhmmsss}");
    }

    [RelayCommand(CanExecute = nameof(CanExecuteDateSelected))]
    async Task DateSelected(DateChangedEventArgs date)
    {
        // Skips while a load is running, on an empty value, and when the picker reports the same
        // date again, so rebinding SelectedDate cannot set off a second load.
        if (IsBusy || date?.NewDate == null || (date?.NewDate != null && date.NewDate == date.OldDate)) return;
        try
        {
            ShowFilters = false;
            Shifts = new ();
            // Round-trips the new value through its string form into a DateTime, which depends on
            // the current culture's date format.
            SelectedDate = DateTime.Parse(date.NewDate.ToString());
            await GetShifts(true);
        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex);
            ShowFilterIcon = true;
            IsBusy = false;
            IsNotBusy = true;
            IsRefreshing = false;
        }
    }

    [RelayCommand(CanExecute = nameof(CanExecuteGetShifts))]
    async Task GetShifts(bool isRefreshing)
    {
        // Busy guard: a pull-to-refresh during a load is dropped, not queued.
        if (IsBusy) return;
        try
        {
            IsBusy = true;
            IsNotBusy = false;
            IsRefreshing = isRefreshing;
            ShowFilterIcon = false;

            // Using a slight delay here allow the ui to update with the loading indicator and
            // prevent potential menory out of index error on iOS
            await Task.Delay(300);

            // The final argument is true when "my organizations" is active, which is the inverse
            // of showCommunityLocal.
            var newList = await _apiService.GetShiftsBySearchAsync(searchText, selectedDate, showCommunityLocal == false);
            Shifts = new ObservableCollection<Shift>(newList);

            // Example: community mode with no search text on 5 March 2025 gives "Searching
            // community organizations for all shifts on March 05, 2025".
            PageHeader = $"Searching " + (showCommunityLocal == false ? "your organizations" : "community organizations") + $" for " + (string.IsNullOrEmpty(searchText) ? $"all shifts on {selectedDate:MMMM dd, yyyy}" : $"\"{searchText}\"");
            // The organization filter applies to one load only and is cleared once results arrive.
            Organization = null;
            IsBusy = false;
            ShowFilterIcon = true;
            IsNotBusy = true;
            IsRefreshing = false;
        }
        catch (Exception ex)
        {
            Debug.WriteLine(ex);
            ShowFilterIcon = true;
            IsBusy = false;
            IsNotBusy = true;
            IsRefreshing = false;
        }
    }

    [RelayCommand(CanExecute = nameof(CanExecuteGetShifts))]
    async Task ClearSearchText()
    {
        SearchText = string.Empty;
        Shifts = new ObservableCollection<Shift>();
        Organization = null;
        await GetShifts(false);
    }

    [RelayCommand(CanExecute = nameof(CanExecuteGetShifts))]
    async Task GetShiftsByCommunityLocal()
    {
        // Writes the backing field directly, so no change notification is raised for
        // ShowCommunityLocal. The preference is saved before the reload so it persists across
        // launches.
        showCommunityLocal = true;
        Preferences.Default.Set("IsMyOrgs", false);
        ResetFilters();
        await GetShifts(false);
    }

    [RelayCommand(CanExecute = nameof(CanExecuteGetShifts))]
    async Task GetShiftsByMyOrgs()
    {
        showCommunityLocal = false;
        Preferences.Default.Set("IsMyOrgs", true);
        ResetFilters();
        await GetShifts(false);
    }

    [RelayCommand]
    void ShowFilterFields()
    {
        if (!ShowFilters)
        {
            ShowFilters = true;
            ShowFilterIcon = false;
        } else
        {
            ShowFilters = false;
            ShowFilterIcon = true;
        }
    }

    [RelayCommand(CanExecute = nameof(CanExecuteResetFilters))]
    void ResetFilters()
    {
        SelectedDate = DateTime.Today;
        // Setting this to null also raises OnSearchTextChanged, which brings the filter indicator
        // back.
        SearchText = null;
        Organization = null;
    }

    static async Task ShowSortOptions()
    {
        // Matches URIs that begin "//org-locals", with optional slashes and an optional query
        // string.
        Regex rx = new(@"^\/\/org-locals\/*\/*(\?.*)?$");
        if (rx.IsMatch(NorneLin.App.CurrentUri.AbsoluteUri))
        {
            await Shell.Current.GoToAsync($"..?{OrganizationsViewModel.SortOrganizationsQuery}=true");
        }
        else
        {
            await Shell.Current.GoToAsync($"..?{ShiftsViewModel.SortShiftsQuery}=true");
        }
    }

    public bool CanExecute() => !IsBusy;
    bool CanExecuteDateSelected() => !IsBusy;
    /// <summary>
    /// Loads are refused for past dates, so a SelectedDate left over from a previous day turns off
    /// the search commands until it is reset.
    /// </summary>
    bool CanExecuteGetShifts() => SelectedDate >= DateTime.Today && !IsBusy;
    /// <summary>
    /// Reset is enabled only when some filter differs from its default: a future date or non-empty
    /// search text.
    /// </summary>
    bool CanExecuteResetFilters() => (SelectedDate > DateTime.Today || !string.IsNullOrEmpty(SearchText)) && !IsBusy;
}
