/*
 * Declares the client contract for the remote service. It covers sign-in by email and token, the
 * profile, shift listings and actions, messaging and organizations, plus synchronous token,
 * settings and logout members. Most members are asynchronous and return a dedicated response type,
 * and every shift operation takes both the shift id and the organization id.
 */
using NorneLin.Models;
using NorneLin.Models.Response;
using NorneLin.Models.VelriBex;

namespace NorneLin.Services.Interfaces;

public interface IVelriBexService
{
    Task<SendEmailResponse> SendEmailAsync(string emailAddress);
    Task<AuthorizeCodeResponse> AuthorizeAsync(string emailAddress, string token);
    Task<GetProfileResponse> GetProfileAsync();
    Task<UpdateProfileResponse> UpdateProfileAsync(ProfileInput input);
    Task<GetShiftsResponse> GetShiftsAsync(int organizationId);
    Task<GetAvailableShiftsResponse> GetAvailableShiftsAsync(int organizationId);
    Task<GetShiftDetailsResponse> GetShiftDetailsAsync(int shiftId, int organizationId);
    Task<CheckInResponse> ShiftCheckIn(int shiftId, int organizationId);
    Task<CheckOutResponse> ShiftCheckOut(int shiftId, int organizationId);
    Task<CancelShiftResponse> CancelShift(int shiftId, int organizationId);
    Task<SendMessageResponse> SendMessage(int shiftId, int organizationId, string message);
    Task<AddShiftResponse> AddShift(int shiftId, int organizationId);
    Task<GetOrganizationsResponse> GetOrganizations();
    /// <summary>
    /// Returns an OrganizationDto directly, not wrapped in a Task or response type like
    /// GetOrganizations.
    /// </summary>
    OrganizationDto GetOrganization(int organizationId);
    string GetToken();
    UserSettings GetUserSettings();
    bool UpdateUserSettings(UserSettings userSettings);
    bool Logout();
}
