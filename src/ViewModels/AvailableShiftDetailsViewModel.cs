/*
 * Shows one available shift received through Shell navigation, looks up its organization's display
 * name in the user settings held by the service, and lets the user confirm adding the shift in a
 * popup. ApplyQueryAttributes stores the shift and then starts GetShiftDetails without awaiting
 * it. GetShiftDetails and AddShiftAsync share the IsBusy flag, so either one returns at once while
 * the other is running. When the popup answers "yes", two messages are sent and the page navigates
 * back.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using CommunityToolkit.Maui.Views;
using Microsoft.AppCenter.Analytics;
using Microsoft.Extensions.Logging;
using NorneLin.Messages;
using NorneLin.Models;
using NorneLin.Models.VelriBex;
using NorneLin.Services;
using NorneLin.Views.Popups;

namespace NorneLin.ViewModels
{
    public partial class AvailableShiftDetailsViewModel : BaseViewModel, IQueryAttributable
    {
        private readonly VelriBexService velriBexService;

        private readonly IConnectivity connectivity;
        private readonly ILogger<AvailableShiftDetailsViewModel> _logger;

        public string PageHeader
        {
            get { return "Shift Detail"; }
        }

        public string AddShiftLabel
        {
            get { return "Add Shift"; }
        }

        public string ShiftDetailsLabel
        {
            get { return "Shift Details"; }
        }

        [ObservableProperty]
        bool isRefreshing;

        [ObservableProperty]
        AvailableShiftsDto shift;

        [ObservableProperty]
        string organizationName;

        public AvailableShiftDetailsViewModel(VelriBexService velriBexService, IConnectivity connectivity, ILogger<AvailableShiftDetailsViewModel> logger)
        {
            this.velriBexService = velriBexService;
            this.connectivity = connectivity;
            _logger = logger;
        }

        public void ApplyQueryAttributes(IDictionary<string, object> query)
        {
            // The query must hold a "Shift" entry of type AvailableShiftsDto, or the indexer or
            // cast throws here. GetShiftDetails catches its own exceptions, so discarding its task
            // loses no error.
            Shift = (AvailableShiftsDto)query[nameof(Shift)];
            _ = GetShiftDetails().ConfigureAwait(false);
        }

        private async Task GetShiftDetails()
        {
            // A null Shift, for example from a query entry holding null, ends the call before
            // anything is tracked.
            if (IsBusy || Shift == null)
                return;

            try
            {
                IsBusy = true;
                SetOrganizationName(Shift.OrganizationId);

                Analytics.TrackEvent("Shift Details");

            }
            catch (Exception ex)
            {
                _logger.LogError(ex, nameof(GetShiftDetails));
            }
            finally
            {
                IsBusy = false;
                // Clearing IsRefreshing in finally stops a pull-to-refresh indicator even when the
                // lookup throws.
                IsRefreshing = false;
            }
        }

        [RelayCommand]
        public async Task AddShiftAsync()
        {
            if (IsBusy || Shift == null)
                return;

            try
            {
                IsBusy = true;

                // A ShiftId that does not parse as an int, such as "A12", skips the popup, and the
                // command only resets the flags.
                bool shiftIdConverted = int.TryParse(Shift.ShiftId, out int shiftId);

                if (shiftIdConverted)
                {
                    var popupConstants = new PopupSizeConstants(DeviceDisplay.Current);
                    var confirmAddShiftPopup = new ConfirmAddShiftPopup(popupConstants, Shift);

                    confirmAddShiftPopup.VerticalOptions = Microsoft.Maui.Primitives.LayoutAlignment.Fill;
                    confirmAddShiftPopup.HorizontalOptions = Microsoft.Maui.Primitives.LayoutAlignment.End;

                    var result = await Shell.Current.ShowPopupAsync(confirmAddShiftPopup);

                    // A popup dismissed without a result gives null. Any answer other than "yes",
                    // compared ignoring case, also cancels, and finally still clears IsBusy.
                    if (result == null)
                        return;
                    if (!string.Equals(result.ToString(), "yes", StringComparison.OrdinalIgnoreCase))
                        return;

                    //send message to refresh page when we go back
                    WeakReferenceMessenger.Default.Send(new RefreshAvailableShiftsMessage(true));
                    // Both messages go out before navigating back, since Send delivers to
                    // registered recipients synchronously.
                    WeakReferenceMessenger.Default.Send(new CloseAddShiftPopupMessage(true));

                    await GoBackAsync();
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
        public async Task GoBackAsync()
        {
            await Shell.Current.GoToAsync("..", true);
        }

        private void SetOrganizationName(int organizationId)
        {
            // Missing settings, a missing organization list or no organization with a matching Id
            // all give null here.
            string orgName = velriBexService
                .GetUserSettings()?
                .Organizations?
                .Find(o => o.Id == organizationId)?
                .Name;

            // On null, the previous OrganizationName is kept instead of being cleared.
            if (orgName != null)
                OrganizationName = orgName;
        }
    }
}
