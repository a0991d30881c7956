/*
 * Holds compile-time constants shared across the app. These are endpoint addresses built from one
 * folder prefix, header and field names, a settings key, confirmation and sort strings, and two
 * radius values. Being const, their values are copied into each assembly that uses them when it is
 * compiled.
 */
namespace NorneLin.Helpers;

public static class Constants
{
    public const string VelriBexApi = @"https://app.example/mobile_app_api";
    /// <summary>
    /// Private, so callers use only the finished endpoint strings. Its trailing slash lets each
    /// endpoint below append a bare name, so VelriBexCheckIn is this prefix followed by checkin.
    /// </summary>
    private const string FolderPrefix = @"https://app.example/mobile_app_api/volunteer_app/";

    // velribex Api
    public const string VelriBexSendEmail = $"{FolderPrefix}sendcode";
    public const string VelriBexAuthorize = $"{FolderPrefix}authorize";
    public const string VelriBexProfile = $"{FolderPrefix}profile";
    public const string VelriBexShifts = $"{FolderPrefix}shifts";
    public const string VelriBexAvailableShifts = $"{FolderPrefix}available_shifts";
    public const string VelriBexCheckIn = $"{FolderPrefix}checkin";
    public const string VelriBexCheckOut = $"{FolderPrefix}checkout";
    public const string VelriBexMessage = $"{FolderPrefix}message";
    public const string VelriBexCancel = $"{FolderPrefix}cancel";
    public const string VelriBexAddShift = $"{FolderPrefix}add_shift";
    public const string VelriBexOrganizations = $"{FolderPrefix}get_organizations";

    // header names
    public const string TokenHeaderName = "volunteerToken";
    public const string OrganizationId = "organization_id";
    public const string ShiftId = "shift_id";

    public const string SettingsKey = "UserSettingsV2";
    public const int MinShiftsInGroupForPill = 3;
    public const string ConfirmYes = "yes";
    public const string ConfirmNo = "no";

    public const string SortByDate = "Date";
    public const string SortByLocation = "Location name";
    public const string SortByJob = "Job name";

    public const float AndroidRadius = 35;
    public const float DefaultRadius = 10;
}
