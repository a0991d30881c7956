/*
 * Shows and edits the signed-in user's profile. GetProfileAsync loads the profile into Profile,
 * and FullName is recomputed from it. EditProfileAsync pushes the edit page onto the navigation
 * stack. UpdateProfileAsync sends Profile's current field values to the service and pops back one
 * level on success. Failures are shown as alerts, and exceptions are logged. Each async command
 * returns at once while IsBusy is set.
 */
using CommunityToolkit.Maui;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.AppCenter.Analytics;
using Microsoft.Extensions.Logging;
using NorneLin.Models;
using NorneLin.Models.VelriBex;
using NorneLin.Services;

namespace NorneLin.ViewModels;

public partial class ProfileViewModel : BaseViewModel
{
    #region Constants
    public string ProfileHeader => "Your Profile";
    public string EditProfileHeader => "Edit Profile";
    public string EmailLabel => "Email";
    public string FirstNameLabel => "First Name";
    public string LastNameLabel => "Last Name";
    public string NameLabel => "Name";
    public string PostalCodeLabel => "Postal Code";
    public string MobileNumberLabel => "Cell Number";
    public string UpdateButtonLabel => "Save";
    public string CancelButtonLabel => "Cancel";
    public string EditProfileButtonLabel => "Edit Profile";
    #endregion

    private readonly VelriBexService velriBexService;
    readonly ILogger<ProfileViewModel> _logger;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(FullName))]
    private ProfileDto profile;

    /// <summary>
    /// Null when no profile is loaded. Otherwise first and last name are joined with a space, so
    /// "Ana" and "Li" give "Ana Li". A null part counts as empty, so a missing first name gives "
    /// Li".
    /// </summary>
    public string FullName => Profile == null ? null : Profile.FirstName + " " + Profile.LastName;


    public ProfileViewModel(VelriBexService velriBexService, ILogger<ProfileViewModel> logger)
	{
		this.velriBexService = velriBexService;
        _logger = logger;
    }

    [RelayCommand]
    public async Task GetProfileAsync()
    {
        if (IsBusy)
        {
            return;
        }

        try
        {
            Analytics.TrackEvent("Profile", new Dictionary<string, string> {{"Get Profile", ""}});
            IsBusy = true;
            // Bindings see an empty profile during the load and keep it if the service returns
            // null. A non-null result whose Profile is null leaves Profile null, so FullName
            // becomes null.
            Profile = new ProfileDto();

            // The `is var` pattern always matches and only names the awaited value; the null check
            // is the real test.
            if (await velriBexService.GetProfileAsync() is var result && result != null)
            {
                Profile = result.Profile;
            }

        }
        catch (Exception ex)
        {
            _logger.LogError(ex, nameof(GetProfileAsync));
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand]
    async Task UpdateProfileAsync()
    {
        if (IsBusy)
        {
            return;
        }

        try
        {
            // Profile must already be set, normally by GetProfileAsync. A null Profile throws
            // here, before IsBusy is set, and the exception ends in the catch below.
            Analytics.TrackEvent("Profile", new Dictionary<string, string> {{"Update Profile", Profile.Email}});
            IsBusy = true;

            // Copies the five editable fields from the bound Profile, so whatever the edit page
            // changed in it is what gets sent.
            var profileInput = new ProfileInput
            {
                Email = Profile.Email, 
                FirstName = Profile.FirstName,
                LastName = Profile.LastName,
                ZipCode = Profile.ZipCode,
                MobileNumber = Profile.MobileNumber
            };

            var result = await velriBexService.UpdateProfileAsync(profileInput);

            if (result != null && result.IsSuccessful)
            {
                await Toast.Make("Your profile has been updated", textSize: 14).Show();
                // The edit page closes only on success; on an error it stays open so the user can
                // correct input. IsBusy is cleared first, so the profile page can reload as it
                // appears.
                IsBusy = false;
                await CloseEditProfile();
            }
            else if(result != null && !string.IsNullOrEmpty(result.ErrorMessage))
            {
                await Shell.Current.DisplayAlert("Error!", result.ErrorMessage, "OK");
            }
            else
            {
                await Shell.Current.DisplayAlert("Error!", "Unable to update profile.", "OK");
            }

        }
        catch (Exception ex)
        {
            _logger.LogError(ex, nameof(UpdateProfileAsync));
        }
        finally
        {
            // Also releases IsBusy on the error and exception paths, which the success branch does
            // not reach.
            IsBusy = false;
        }
    }

    [RelayCommand]
    async Task EditProfileAsync()
    {
        // A relative route pushes the edit page on top of the current one, so the ".." in
        // CloseEditProfile returns to this page.
        await Shell.Current.GoToAsync("EditProfilePage");
    }

    [RelayCommand]
    async Task CancelEditProfileAsync()
    {
        await CloseEditProfile();
    }

    private async Task CloseEditProfile()
    {
        await Shell.Current.GoToAsync("..");
    }


}
