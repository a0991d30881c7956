/*
 * Gathers static helpers for date comparison and formatting, for turning a shift-list JSON
 * response into ShiftItemDto objects, and for device, theme, URL and border-radius values.
 * ParseShifts is the main path. It deserializes the response envelope and walks the nested objects
 * down to each shift. It fills each item using GetBeginDateTime, GetEndDateTime and
 * WebViewHelper.CleanHtmlContent. DeviceType and GetRadiusForBorder both read IsAndroid, so
 * non-Android devices always take the other branch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using HtmlAgilityPack;
using NorneLin.Models.VelriBex;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace NorneLin.Helpers
{
    public static class HelperFunctions
    {
        /// <summary>
        /// Matching year plus day of year is the same as matching the calendar date; the time of
        /// day is ignored.
        /// </summary>
        public static bool IsTheSameDay(DateTime date1, DateTime date2)
        {
            return date1.Year == date2.Year &&
                   date1.DayOfYear == date2.DayOfYear;
        }

        /// <summary>
        /// Same check as IsTheSameDay plus hour and minute; seconds are ignored, so 10:15:05 and
        /// 10:15:59 on one day count as equal.
        /// </summary>
        public static bool IsTheSameTime(DateTime date1, DateTime date2)
        {
            return date1.Year == date2.Year &&
                   date1.DayOfYear == date2.DayOfYear &&
                   date1.Hour == date2.Hour &&
                   date1.Minute == date2.Minute;
        }

        /// <summary>
        /// Gives the English ordinal suffix; 11, 12 and 13 fall to the default, so 12 yields "th"
        /// while 22 yields "nd".
        /// </summary>
        public static string GetEndingForDate(int dayOfMonth)
        {
            return dayOfMonth switch
            {
                1 or 21 or 31 => "st",
                2 or 22 => "nd",
                3 or 23 => "rd",
                _ => "th",
            };
        }

        /// <summary>
        /// Expects "begin - end" text and parses the part before the first separator using the
        /// current culture; it returns default(DateTime), which is DateTime.MinValue, when the
        /// separator is missing or parsing fails.
        /// </summary>
        public static DateTime GetBeginDateTime(string shiftDateTime)
        {
            if (string.IsNullOrWhiteSpace(shiftDateTime) || !shiftDateTime.Contains(" - "))
            {
                return default;
            }

            // Split cuts at every separator, so "a - b - c" gives three parts and these helpers
            // read only the first two.
            string[] dateArray = shiftDateTime.Split(" - ");

            if (DateTime.TryParse(dateArray[0], out DateTime beginDateTime))
            {
                return beginDateTime;
            }

            return default;
        }

        /// <summary>
        /// Mirror of GetBeginDateTime that parses the part after the first separator.
        /// </summary>
        public static DateTime GetEndDateTime(string shiftDateTime)
        {
            if (string.IsNullOrWhiteSpace(shiftDateTime) || !shiftDateTime.Contains(" - "))
            {
                return default;
            }

            string[] dateArray = shiftDateTime.Split(" - ");

            // The Contains check above guarantees at least two parts, so index 1 exists.
            if (DateTime.TryParse(dateArray[1], out DateTime endDateTime))
            {
                return endDateTime;
            }

            return default;
        }

        /// <summary>
        /// Returns a flat list of shifts from the nested response; null input or a null or
        /// unsuccessful envelope gives an empty list.
        /// </summary>
        public static IEnumerable<ShiftItemDto> ParseShifts(string? response)
        {
            List<ShiftItemDto> shifts = [];

            if (response == null)
            {
                return shifts;
            }

            try
            {
                ShiftsDto? responseDto = JsonConvert.DeserializeObject<ShiftsDto>(response);

                if (responseDto == null || !responseDto.IsSuccessful)
                {
                    return shifts;
                }

                // Data is turned back into text and parsed as an object keyed by opportunity; each
                // value is in turn an object keyed by title.
                JObject jsonObj = JObject.Parse(responseDto.Data!.ToString());

                foreach (KeyValuePair<string, JToken?> keyValue in jsonObj)
                {
                    string opportunity = keyValue.Key;
                    string newValue = keyValue.Value!.ToString();

                    // Opportunities with no titles are skipped before parsing, since JObject.Parse
                    // throws on an array such as "[]".
                    if (string.IsNullOrEmpty(newValue) || newValue == "[]")
                    {
                        continue;
                    }

                    JObject opportunityObj = JObject.Parse(newValue);

                    foreach (KeyValuePair<string, JToken?> keyValueInner in opportunityObj)
                    {
                        string title = keyValueInner.Key;
                        JObject shiftDetails = JObject.Parse(keyValueInner.Value!.ToString());

                        string description = "";

                        // The description key is matched with a culture-sensitive comparison; a
                        // missing key or a JSON null leaves the description empty.
                        if (shiftDetails.TryGetValue("description", StringComparison.CurrentCulture, out JToken? descriptionToken))
                        {
                            description = ((JValue)descriptionToken!).Value?.ToString() ?? "";
                        }

                        // Only the "shifts" key is walked; other title-level keys are ignored.
                        // A title with no shifts can send an empty array, which is skipped.
                        foreach (KeyValuePair<string, JToken?> keyValueInner2 in shiftDetails)
                        {
                            if (keyValueInner2.Key.Equals("shifts") && keyValueInner2.Value!.ToString() != "[]")
                            {
                                foreach (KeyValuePair<string, JToken?> shiftJson in JObject.Parse(keyValueInner2.Value!.ToString()))
                                {
                                    // Shift keys must be integers, e.g. "57" becomes Id 57;
                                    // non-numeric keys are skipped without creating an item.
                                    if (int.TryParse(shiftJson.Key, out int shiftId))
                                    {
                                        // Both check flags start false and are set only when the
                                        // matching timestamp parses below.
                                        ShiftItemDto shift = new()
                                        {
                                            Id = shiftId,
                                            CheckedIn = false,
                                            CheckedOut = false,
                                            Opportunity = opportunity,
                                            Title = title,
                                            Description = description,
                                        };

                                        JObject shiftDetailsInner = JObject.Parse(shiftJson.Value!.ToString());

                                        string shiftDateTime = "";
                                        string shiftDescription = "";
                                        string shiftCheckIn = "";
                                        string shiftCheckOut = "";
                                        int shiftType = 0;

                                        // Unknown keys are ignored, and a missing key keeps its
                                        // empty or zero default.
                                        foreach (KeyValuePair<string, JToken?> keyValueInner3 in shiftDetailsInner)
                                        {
                                            if (keyValueInner3.Value == null)
                                            {
                                                continue;
                                            }

                                            switch (keyValueInner3.Key)
                                            {
                                                case "shift_date_time":
                                                    shiftDateTime = keyValueInner3.Value.ToString();
                                                    break;

                                                case "shift_description":
                                                    shiftDescription = keyValueInner3.Value.ToString();
                                                    break;

                                                case "shift_checkin":
                                                    shiftCheckIn = keyValueInner3.Value.ToString();
                                                    break;

                                                case "shift_checkout":
                                                    shiftCheckOut = keyValueInner3.Value.ToString();
                                                    break;

                                                case "shift_type":
                                                    // On failure TryParse sets shiftType to 0, so an
                                                    // unreadable type counts as type 0.
                                                    int.TryParse(keyValueInner3.Value.ToString(), out shiftType);
                                                    break;
                                            }
                                        }

                                        // The description loses a leading break, div styles, div
                                        // classes and link elements; both dates come from the one
                                        // shift_date_time string.
                                        shift.ShiftDescription = WebViewHelper.CleanHtmlContent(shiftDescription);
                                        shift.BeginDateTime = GetBeginDateTime(shiftDateTime);
                                        shift.EndDateTime = GetEndDateTime(shiftDateTime);
                                        shift.ShiftType = shiftType;

                                        // An empty or unparsable check-in string leaves CheckedIn
                                        // false and CheckInDateTime unset; check-out works the
                                        // same way.
                                        if (DateTime.TryParse(shiftCheckIn, out DateTime dateTimeCheckIn))
                                        {
                                            shift.CheckInDateTime = dateTimeCheckIn;
                                            shift.CheckedIn = true;
                                        }

                                        if (DateTime.TryParse(shiftCheckOut, out DateTime dateTimeCheckOut))
                                        {
                                            shift.CheckOutDateTime = dateTimeCheckOut;
                                            shift.CheckedOut = true;
                                        }

                                        shifts.Add(shift);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Reached after success or after the catch swallows a parsing error; a malformed
            // branch stops the whole walk, and the shifts added before it are kept.
            return shifts;
        }

        /// <summary>
        /// Every non-Android platform reports "ios".
        /// </summary>
        public static string DeviceType => IsAndroid ? "android" : "ios";

        /// <summary>
        /// Only an explicit dark theme gives "dark"; light and unspecified both give "light".
        /// </summary>
        public static string DeviceTheme => AppInfo.RequestedTheme == AppTheme.Dark ? "dark" : "light";

        public static bool IsAndroid => DeviceInfo.Platform == DevicePlatform.Android;

        public static bool IsValidUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return false;
            }

            return Uri.TryCreate(url, UriKind.Absolute, out Uri? uriResult) && 
                   (uriResult.Scheme == Uri.UriSchemeHttp || uriResult.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// Picks the Android radius constant on Android and the default one on every other
        /// platform.
        /// </summary>
        public static float GetRadiusForBorder => IsAndroid ? Constants.AndroidRadius : Constants.DefaultRadius;
    }
}
