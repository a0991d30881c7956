/*
 * Every public call goes through the untyped SendAsync, which builds one request from the stored
 * token, the optional organization and shift ids and an optional form body, and returns the reply
 * text, or null on any failure. Deserialize turns that text into a DTO, or null when the JSON is
 * bad. IsSuccessful, Message and ErrorMessage then map the DTO onto the response type, and all of
 * them treat a null DTO as failure. AuthorizeAsync writes the stored settings that every later
 * request reads its token from; GetOrganizations refreshes the organizations in them, and Logout
 * replaces them. Shift lists are read twice from the same text: once as a status DTO, and once
 * through HelperFunctions.ParseShifts for the items.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NorneLin.Helpers;
using NorneLin.Models;
using NorneLin.Models.Response;
using NorneLin.Models.VelriBex;
using NorneLin.Services.Interfaces;

namespace NorneLin.Services;

/// <summary>
/// Calls the VelriBex volunteer API with form bodies and the token, organization and shift headers,
/// and keeps the signed-in user's settings in Preferences as JSON.
/// </summary>
public class VelriBexService : IVelriBexService
{
    /// <summary>
    /// One client for the service's whole life; MauiProgram registers the service as a singleton,
    /// so all requests share it.
    /// </summary>
    private readonly HttpClient httpClient = new();
    private readonly IPreferences preferences;
    private readonly ILogger<VelriBexService> _logger;

    public VelriBexService(IPreferences preferences, ILogger<VelriBexService> logger)
    {
        this.preferences = preferences;
        _logger = logger;
    }

    public async Task<SendEmailResponse> SendEmailAsync(string emailAddress)
    {
        // A null DTO, from an unreachable server or bad JSON, gives IsSuccessful false and no
        // ErrorMessage.
        var dto = await SendAsync<SendEmailDto>(HttpMethod.Post, Constants.VelriBexSendEmail, new() { ["email"] = emailAddress });
        return new SendEmailResponse { IsSuccessful = IsSuccessful(dto), ErrorMessage = ErrorMessage(dto) };
    }

    public async Task<AuthorizeCodeResponse> AuthorizeAsync(string emailAddress, string token)
    {
        var dto = await SendAsync<SendCodeDto>(HttpMethod.Post, Constants.VelriBexAuthorize, new() { ["email"] = emailAddress, ["code"] = token });
        // Only a successful reply writes settings, and it writes a new object rather than merging,
        // so anything else stored earlier is dropped.
        if (IsSuccessful(dto))
        {
            UpdateUserSettings(new UserSettings
            {
                Token = dto.Token,
                EmailAddress = emailAddress,
                Organizations = dto.Organizations,
                EmailAddressEntered = true
            });
        }
        // dto can be null here, hence the null-conditional read of Token.
        return new AuthorizeCodeResponse { IsSuccessful = IsSuccessful(dto), Token = dto?.Token, ErrorMessage = ErrorMessage(dto) };
    }

    public async Task<GetProfileResponse> GetProfileAsync()
    {
        var dto = await SendAsync<ProfileDto>(HttpMethod.Get, Constants.VelriBexProfile);
        var response = new GetProfileResponse { IsSuccessful = IsSuccessful(dto), ErrorMessage = ErrorMessage(dto) };
        // A reply that parsed but reports failure is still handed back as Profile; only a null DTO
        // leaves Profile unset.
        if (dto != null)
        {
            response.Profile = dto;
        }
        return response;
    }

    public async Task<UpdateProfileResponse> UpdateProfileAsync(ProfileInput input)
    {
        // Invalid input returns before any request is made, with only ErrorMessage set.
        if (!input.IsValid())
        {
            return new UpdateProfileResponse { ErrorMessage = input.GetValidationMessage() };
        }

        // A null ZipCode is sent as an empty field rather than left out of the form.
        var dto = await SendAsync<VelriBexBaseDto>(HttpMethod.Post, Constants.VelriBexProfile, new()
        {
            ["email"] = input.Email,
            ["firstName"] = input.FirstName,
            ["lastName"] = input.LastName,
            ["zipCode"] = input.ZipCode ?? "",
            ["mobileNumber"] = input.MobileNumber
        });
        return new UpdateProfileResponse { IsSuccessful = IsSuccessful(dto), ErrorMessage = ErrorMessage(dto) };
    }

    public async Task<GetShiftsResponse> GetShiftsAsync(int organizationId)
    {
        // The text is kept so that the same reply feeds the status DTO, the raw Data and
        // ParseShifts without a second request.
        var json = await SendAsync(HttpMethod.Get, Constants.VelriBexShifts, null, organizationId);
        var dto = Deserialize<ShiftsDto>(json);
        return new GetShiftsResponse
        {
            IsSuccessful = IsSuccessful(dto),
            ErrorMessage = ErrorMessage(dto),
            Data = json,
            Shifts = ParseShifts(json, organizationId)
        };
    }

    public async Task<GetAvailableShiftsResponse> GetAvailableShiftsAsync(int organizationId)
    {
        var dto = await SendAsync<ShiftsDto>(HttpMethod.Get, Constants.VelriBexAvailableShifts, null, organizationId);
        // Items are read only when Data is a JSON array; a failed reply, a missing Data or Data of
        // another shape gives an empty list, never null.
        var shifts = IsSuccessful(dto) ? (dto.Data as JArray)?.ToObject<List<AvailableShiftsDto>>() ?? new() : new();
        foreach (var shift in shifts)
        {
            shift.OrganizationId = organizationId;
            // BeginDateTime stays null unless all five parts of the start time parse as integers.
            shift.BeginDateTime = ToDateTime(shift.StartDateTimeArray);
        }
        return new GetAvailableShiftsResponse { IsSuccessful = IsSuccessful(dto), ErrorMessage = ErrorMessage(dto), Shifts = shifts };
    }

    public async Task<GetShiftDetailsResponse> GetShiftDetailsAsync(int shiftId, int organizationId)
    {
        // Sends both the organization and shift headers, then looks for shiftId in the parsed
        // list; if it is absent, both dates are null even when IsSuccessful is true.
        var json = await SendAsync(HttpMethod.Get, Constants.VelriBexShifts, null, organizationId, shiftId);
        var dto = Deserialize<ShiftsDto>(json);
        var shift = ParseShifts(json, organizationId).Find(s => s.Id == shiftId);
        return new GetShiftDetailsResponse
        {
            IsSuccessful = IsSuccessful(dto),
            ErrorMessage = ErrorMessage(dto),
            CheckInDate = shift?.CheckInDateTime,
            CheckOutDate = shift?.CheckOutDateTime
        };
    }

    public async Task<CheckInResponse> ShiftCheckIn(int shiftId, int organizationId)
    {
        // new() is an empty form, which is not null, so the POST still carries an empty
        // form-encoded body.
        var dto = await SendAsync<CheckInDto>(HttpMethod.Post, Constants.VelriBexCheckIn, new(), organizationId, shiftId);
        return new CheckInResponse { IsSuccessful = IsSuccessful(dto), Message = Message(dto), ErrorMessage = ErrorMessage(dto) };
    }

    public async Task<CheckOutResponse> ShiftCheckOut(int shiftId, int organizationId)
    {
        var dto = await SendAsync<CheckOutDto>(HttpMethod.Post, Constants.VelriBexCheckOut, new(), organizationId, shiftId);
        return new CheckOutResponse { IsSuccessful = IsSuccessful(dto), Message = Message(dto), ErrorMessage = ErrorMessage(dto) };
    }

    public async Task<CancelShiftResponse> CancelShift(int shiftId, int organizationId)
    {
        var dto = await SendAsync<CancelShiftDto>(HttpMethod.Post, Constants.VelriBexCancel, new(), organizationId, shiftId);
        return new CancelShiftResponse { IsSuccessful = IsSuccessful(dto), Message = Message(dto), ErrorMessage = ErrorMessage(dto) };
    }

    public async Task<SendMessageResponse> SendMessage(int shiftId, int organizationId, string message)
    {
        var dto = await SendAsync<SendMessageDto>(HttpMethod.Post, Constants.VelriBexMessage, new() { ["message"] = message }, organizationId, shiftId);
        return new SendMessageResponse { IsSuccessful = IsSuccessful(dto), Message = Message(dto), ErrorMessage = ErrorMessage(dto) };
    }

    public async Task<AddShiftResponse> AddShift(int shiftId, int organizationId)
    {
        var dto = await SendAsync<AddShiftDto>(HttpMethod.Post, Constants.VelriBexAddShift, new(), organizationId, shiftId);
        return new AddShiftResponse { IsSuccessful = IsSuccessful(dto), Message = Message(dto), ErrorMessage = ErrorMessage(dto) };
    }

    public async Task<GetOrganizationsResponse> GetOrganizations()
    {
        var dto = await SendAsync<GetOrganizationDto>(HttpMethod.Get, Constants.VelriBexOrganizations);
        var response = new GetOrganizationsResponse { IsSuccessful = IsSuccessful(dto), ErrorMessage = ErrorMessage(dto) };
        // Reads the stored settings, swaps only the organizations and writes them back, so the
        // token and email survive; GetOrganization later searches this stored list without a
        // request.
        if (IsSuccessful(dto))
        {
            response.Organizations = dto.Organizations;
            var settings = GetUserSettings();
            settings.Organizations = dto.Organizations;
            UpdateUserSettings(settings);
        }
        return response;
    }

    /// <summary>
    /// Gives null when no organizations are stored or none has this id.
    /// </summary>
    public OrganizationDto GetOrganization(int organizationId) =>
        GetUserSettings().Organizations?.Find(o => o.Id == organizationId);

    public string GetToken() => GetUserSettings().Token;

    public UserSettings GetUserSettings()
    {
        // A missing key and a stored JSON literal null both end in a fresh UserSettings; malformed
        // stored JSON is not caught here, so its JsonException reaches the caller.
        var json = preferences.Get<string>(Constants.SettingsKey, null);
        return (json == null ? null : JsonConvert.DeserializeObject<UserSettings>(json)) ?? new UserSettings();
    }

    public bool UpdateUserSettings(UserSettings userSettings)
    {
        try
        {
            // Write failures are logged and reported as false instead of thrown.
            preferences.Set(Constants.SettingsKey, JsonConvert.SerializeObject(userSettings));
            return true;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, nameof(UpdateUserSettings));
            return false;
        }
    }

    /// <summary>
    /// Overwrites the key with a fresh UserSettings rather than removing it, so later reads return
    /// that empty object.
    /// </summary>
    public bool Logout() => UpdateUserSettings(new UserSettings());

    /// <summary>
    /// The VELRIBEX_API setting, when present, replaces Constants.VelriBexApi at the front of the URL.
    /// </summary>
    private static string ApiUrl(string url)
    {
        // Example: with VELRIBEX_API set to X/ and url equal to Constants.VelriBexApi + "/shifts",
        // the result is X + "/shifts"; the trailing slash is trimmed and the prefix is cut by
        // length. url must therefore begin with Constants.VelriBexApi, and a url shorter than it
        // makes the slice throw.
        var api = Environment.GetEnvironmentVariable("VELRIBEX_API");
        return string.IsNullOrEmpty(api) ? url : api.TrimEnd('/') + url[Constants.VelriBexApi.Length..];
    }

    /// <summary>
    /// Returns the reply's text, or null when the server can't be reached.
    /// </summary>
    private async Task<string> SendAsync(HttpMethod method, string url, Dictionary<string, string> form = null, int? organizationId = null, int? shiftId = null)
    {
        try
        {
            using var request = new HttpRequestMessage(method, ApiUrl(url));
            // The token is read from preferences on every call, so a login or a logout takes
            // effect on the next request.
            var token = GetToken();
            if (!string.IsNullOrEmpty(token))
            {
                request.Headers.Add(Constants.TokenHeaderName, token);
            }
            if (organizationId.HasValue)
            {
                request.Headers.Add(Constants.OrganizationId, organizationId.Value.ToString());
            }
            if (shiftId.HasValue)
            {
                request.Headers.Add(Constants.ShiftId, shiftId.Value.ToString());
            }
            if (form != null)
            {
                // Only callers that pass a form get a body; the GET calls here pass none.
                request.Content = new FormUrlEncodedContent(form);
            }

            // The status code is not looked at; an error reply's text is returned like any other
            // and judged by the DTO's IsSuccessful.
            using var response = await httpClient.SendAsync(request);
            return await response.Content.ReadAsStringAsync();
        }
        catch (Exception ex)
        {
            // Any failure, from building the URL or headers to reading the reply, is logged and
            // becomes null, which every caller treats as an unsuccessful reply.
            _logger.LogError(ex, nameof(SendAsync));
            return null;
        }
    }

    /// <summary>
    /// Null text passes through Deserialize and yields a null DTO.
    /// </summary>
    private async Task<T> SendAsync<T>(HttpMethod method, string url, Dictionary<string, string> form = null, int? organizationId = null, int? shiftId = null) where T : VelriBexBaseDto =>
        Deserialize<T>(await SendAsync(method, url, form, organizationId, shiftId));

    private T Deserialize<T>(string json) where T : class
    {
        try
        {
            // Only JsonException is turned into null; other exceptions propagate.
            return json == null ? null : JsonConvert.DeserializeObject<T>(json);
        }
        catch (JsonException ex)
        {
            _logger.LogError(ex, nameof(Deserialize));
            return null;
        }
    }

    private static List<ShiftItemDto> ParseShifts(string json, int organizationId)
    {
        // Each parsed item is stamped with the organization the request was made for.
        var shifts = HelperFunctions.ParseShifts(json).ToList();
        shifts.ForEach(s => s.OrganizationId = organizationId);
        return shifts;
    }

    private static DateTime? ToDateTime(DateTimeArray parts)
    {
        // Seconds are always 0 and the Kind is Unspecified. A Month of "13" passes TryParse but
        // makes the DateTime constructor throw ArgumentOutOfRangeException.
        if (parts != null &&
            int.TryParse(parts.Year, out var year) && int.TryParse(parts.Month, out var month) && int.TryParse(parts.Day, out var day) &&
            int.TryParse(parts.Hour, out var hour) && int.TryParse(parts.Minute, out var minute))
        {
            return new DateTime(year, month, day, hour, minute, 0);
        }
        return null;
    }

    /// <summary>
    /// A null DTO counts as failure.
    /// </summary>
    private static bool IsSuccessful(VelriBexBaseDto dto) => dto?.IsSuccessful == true;

    /// <summary>
    /// Reason does double duty: it is returned as Message on success and as ErrorMessage on
    /// failure, so at most one of the two is set.
    /// </summary>
    private static string Message(VelriBexBaseDto dto) => IsSuccessful(dto) ? dto.Reason : null;

    /// <summary>
    /// A null DTO does not match the pattern, so an unreachable server gives a failure with no
    /// ErrorMessage.
    /// </summary>
    private static string ErrorMessage(VelriBexBaseDto dto) => dto is { IsSuccessful: false } ? dto.Reason : null;
}
