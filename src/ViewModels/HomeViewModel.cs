/*
 * Drives the home screen: it loads the signed-in user's profile for the greeting and the
 * organization list, and opens shift pages for a chosen organization. The profile fetch starts in
 * the constructor and again on each true login message, and a failed fetch clears user settings
 * and routes to the login page. InitializeOrganizations loads organizations once, guarded by
 * Globals.HasLoadedOrganizations, which login and logout reset. The GetOrganizations command
 * always reloads, and logout empties the list and restores the plain greeting.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using NorneLin.Helpers;
using NorneLin.Messages;
using NorneLin.Models;
using NorneLin.Models.Response;
using NorneLin.Models.VelriBex;
using NorneLin.Services;

namespace NorneLin.ViewModels;

public partial class HomeViewModel : BaseViewModel
{
  private readonly VelriBexService velriBexService;
  private readonly ILogger<HomeViewModel> _logger;

  [ObservableProperty]
  public string welcomeLabel;

  [ObservableProperty]
  private bool isRefreshing;

  [ObservableProperty]
  [NotifyPropertyChangedFor(nameof(FirstName))]
  [NotifyPropertyChangedFor(nameof(WelcomeLabel))]
  private GetProfileResponse profileResponse;

  /// <summary>
  /// Null before any profile loads; a loaded profile with no first name yields an empty string, so
  /// the greeting reads "Hello, ".
  /// </summary>
  public string FirstName => ProfileResponse==null ? null : ProfileResponse.Profile.FirstName ?? "" ;

  public ObservableCollection<OrganizationDto> Organizations { get; } = new();

  public HomeViewModel(VelriBexService velriBexService, ILogger<HomeViewModel> logger)
  {
    this.velriBexService = velriBexService;
    _logger = logger;
    ResetWelcome();
    // Not awaited, so construction finishes before the profile arrives; exceptions are caught and
    // logged inside GetUserProfile.
    GetUserProfile().ConfigureAwait(false);
    WeakReferenceMessenger.Default.Register<LoginMessage>(this, (r,m)=>
    {
      OnLoginMessageReceived(m);
    });
    WeakReferenceMessenger.Default.Register<LogoutMessage>(this, (r,m)=>
    {
      OnLogoutMessageReceived(m);
    });
  }
  
  private void OnLoginMessageReceived(LoginMessage m)
  {
    // Only a true payload triggers a refetch.
    if (m.Value.Equals(true))
    {
      // Home may have appeared before the sign-in and spent its one fetch then.
      Globals.HasLoadedOrganizations = false;
      GetUserProfile().ConfigureAwait(false);
    }
  }
  
  private void OnLogoutMessageReceived(LogoutMessage m)
  {
    if (!m.Value.Equals(true)) return;
    if (Organizations.Count > 0)
    {
      Organizations.Clear();
    }
    Globals.HasLoadedOrganizations = false;
    ResetWelcome();
  }

  private void ResetWelcome()
  {
    WelcomeLabel = "Hello!";
  }
  
  private async Task GetUserProfile()
  {
    try
    {
      var profileResponse = await velriBexService.GetProfileAsync();
      // A null or unsuccessful response is treated as having no valid session: stored settings are
      // replaced with a fresh UserSettings before going to the login route.
      if (profileResponse != null && profileResponse.IsSuccessful)
      {
        ProfileResponse = profileResponse;
        WelcomeLabel = "Hello, " + FirstName;
        OnPropertyChanged(nameof(WelcomeLabel));
      }
      else
      {
        velriBexService.UpdateUserSettings(new UserSettings());
        await Shell.Current.GoToAsync("//LoginPage");
      }
    }
    catch (Exception ex)
    {
      _logger.LogError(ex, nameof(GetUserProfile));
    }
  }

  public async Task InitializeOrganizations()
  {
    // The flag is set before awaiting, so a call arriving during the load returns at once; a
    // failed load still counts as loaded until login or logout resets it.
    if (Globals.HasLoadedOrganizations) return;
    Globals.HasLoadedOrganizations = true;
    await GetOrganizations();
  }
  
  [RelayCommand]
  public async Task GetOrganizations()
  {
    try
    {
      IsBusy = true;
      // Clearing first means a failed fetch leaves the list empty rather than stale.
      if (Organizations.Count > 0)
      {
        Organizations.Clear();
      }

      var organizationsResponse = await velriBexService.GetOrganizations();
      if (organizationsResponse != null && organizationsResponse.IsSuccessful)
      {
        foreach (var organization in organizationsResponse.Organizations)
        {
          Organizations.Add(organization);
        }
      }

      OnPropertyChanged(nameof(Organizations));
    }
    catch (Exception ex)
    {
      _logger.LogError(ex, nameof(GetOrganizations));
    }
    finally
    {
      // Reset in finally so both busy and refresh indicators stop even after an exception.
      IsBusy = false;
      IsRefreshing = false;
    }
  }

  [RelayCommand]
  private async Task ViewMyShifts(OrganizationDto organization)
  {
    if(organization == null) return;
    // A null selection does nothing; otherwise the organization id travels as a navigation
    // parameter to the relative route.
    await Shell.Current.GoToAsync("ShiftsPage", true,
      new Dictionary<string, object>()
      {
        { "OrganizationId", organization.Id },
      });
  }
  
  [RelayCommand]
  private async Task ViewAvailableShifts(OrganizationDto organization)
  {
    if(organization == null) return;
    await Shell.Current.GoToAsync("AvailableShiftsPage", true,
      new Dictionary<string, object>()
      {
        { "OrganizationId", organization.Id },
      });
  }

}
