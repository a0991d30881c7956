/*
 * Tests pin down what the shift lists depend on: ParseShifts flattening the server's group, job
 * and shift nesting into one sequence; WebViewHelper's theme wrapper and HTML cleaning; the When
 * and EventTime text of ShiftItemDto; and the flags behind buttons and date or time display. Most
 * tests use the shared Reply or build DTOs directly. Only the theme test touches static platform
 * state: it installs Essentials first, then casts AppInfo.Current so it can set RequestedTheme.
 */
using Microsoft.Maui.ApplicationModel;
using NorneLin.Device;
using NorneLin.Helpers;
using NorneLin.Models.VelriBex;

namespace NorneLin.Tests;

/// <summary>The rules the shift lists rest on: parsing the server's nesting, cleaning HTML, dates and buttons.</summary>
public class ShiftRulesTests
{
    /// <summary>
    /// Reply mixes valid and odd entries. Key "x" is not a number, "Closed" has an empty shifts
    /// array, "Empty" is an array, "9" is an empty object under a null description, and the Drive
    /// shift has unreadable dates and a non-numeric type.
    /// </summary>
    const string Reply = """
        {"success":1,"reason":"ok","data":{
          "Pantry":{"Kitchen":{"description":"d","shifts":{
            "7":{"shift_date_time":"2026-12-16 09:00 - 2026-12-16 13:00","shift_description":"<br>Bring <a target=\"_blank\" href=\"x\">gloves</a>","shift_checkin":"2026-12-16 08:55","shift_checkout":"","shift_type":"1"},
            "x":{"shift_date_time":"2026-12-16 09:00 - 2026-12-16 13:00"}}},
            "Closed":{"description":"c","shifts":[]},
            "Yard":{"description":null,"shifts":{"9":{}}}},
          "Empty":[],
          "Drive":{"Driver":{"shifts":{"8":{"shift_date_time":"no dates","shift_checkin":"","shift_checkout":"2026-12-17 10:00","shift_type":"three"}}}}}}
        """;

    [Fact]
    public void ParseShiftsFlattensTheNestingAndReadsCheckInAndOut()
    {
        var shifts = HelperFunctions.ParseShifts(Reply).ToList();

        // Order follows the reply. "x" is dropped, and Closed and Empty add nothing, so only 7, 9
        // and 8 remain.
        Assert.Equal([7, 9, 8], shifts.Select(s => s.Id));
        // Shift 9 sits under Yard, whose null description comes back as an empty string.
        Assert.Equal("", shifts[1].Description);
        var first = shifts[0];
        Assert.Equal(("Pantry", "Kitchen", "d"), (first.Opportunity, first.Title, first.Description));
        Assert.Equal(new DateTime(2026, 12, 16, 9, 0, 0), first.BeginDateTime);
        Assert.Equal(new DateTime(2026, 12, 16, 13, 0, 0), first.EndDateTime);
        Assert.Equal(1, first.ShiftType);
        // The leading <br> and the target attribute are stripped, but the link itself stays.
        Assert.Equal("Bring <a href=\"x\">gloves</a>", first.ShiftDescription);
        // A non-empty shift_checkin counts as checked in, and an empty shift_checkout counts as
        // not checked out.
        Assert.True(first.CheckedIn);
        Assert.False(first.CheckedOut);
        var second = shifts[2];
        // "no dates" leaves the default DateTime, "three" reads as type 0, the empty check-in is
        // false and the filled check-out is true.
        Assert.Equal((default(DateTime), 0, false, true), (second.BeginDateTime.Value, second.ShiftType, second.CheckedIn, second.CheckedOut));
    }

    [Fact]
    public void ParseShiftsGivesNothingForAFailedReplyAndKeepsWhatCameBeforeABadEntry()
    {
        Assert.Empty(HelperFunctions.ParseShifts(null));
        Assert.Empty(HelperFunctions.ParseShifts("""{"success":0,"reason":"no","data":{}}"""));

        // Driver becomes an array, followed by a valid Other job. Only 7 and 9 come back, so
        // parsing stops at the bad entry but keeps the shifts found before it.
        var broken = Reply.Replace("\"Drive\":{\"Driver\":{", "\"Drive\":{\"Driver\":[1],\"Other\":{");
        Assert.Equal([7, 9], HelperFunctions.ParseShifts(broken).Select(s => s.Id));
    }

    [Fact]
    public void HtmlWrapperGivesLightTextOnlyOnTheDarkBackgroundOfADarkTheme()
    {
        Essentials.Install("unused", _ => { });
        var phone = (AppInfoStandIn)AppInfo.Current;

        // Unspecified is treated like the light theme.
        phone.RequestedTheme = AppTheme.Unspecified;
        Assert.Contains("background-color:#ffffff;color:#212121;", WebViewHelper.GetHtmlWrapper("x"));
        phone.RequestedTheme = AppTheme.Dark;
        Assert.Contains("background-color:#212121;color:#ffffff;", WebViewHelper.GetHtmlWrapper("x"));
    }

    [Fact]
    public void CleanHtmlContentDropsOneLeadingBreakStylesClassesLinksAndTurnsLineEndsIntoBreaks()
    {
        Assert.Equal("", WebViewHelper.CleanHtmlContent(null));
        // Only the first break is removed, whatever its case or self-closing form.
        Assert.Equal("<br>x", WebViewHelper.CleanHtmlContent("<BR /><br>x"));
        // The div loses its style and class and the link element goes entirely, yet the p keeps
        // its style.
        Assert.Equal("<div>a</div><p style=\"color:red\">b</p>", WebViewHelper.CleanHtmlContent("<div style=\"x\" class=\"y\">a</div><link rel=\"stylesheet\" href=\"s.css\"><p style=\"color:red\">b</p>"));
        // Only CRLF becomes <br />, and a bare LF is left alone.
        Assert.Equal("a<br />b\nc", WebViewHelper.CleanHtmlContent("a\r\nb\nc"));
    }

    [Fact]
    public void WhenNamesTheTimesAndDaysAndPutsReversedEndsInOrder()
    {
        var day = new DateTime(2026, 12, 16, 14, 0, 0);
        // On the same day, both times are joined by " - ", followed by " on " and the day with an
        // ordinal suffix.
        Assert.Equal("2:00 PM - 4:30 PM on Wednesday, December 16th", new ShiftItemDto { BeginDateTime = day, EndDateTime = day.AddHours(2.5) }.When);
        Assert.Equal("2:00 PM on Wednesday, December 16th", new ShiftItemDto { BeginDateTime = day, EndDateTime = day }.When);

        // An end before the begin is swapped, so BeginDateTime reads back as the earlier time and
        // each side carries its own date.
        var reversed = new ShiftItemDto { BeginDateTime = day.AddDays(5), EndDateTime = day };
        Assert.Equal("2:00 PM Wednesday, December 16th - 2:00 PM Monday, December 21st", reversed.When);
        Assert.Equal(day, reversed.BeginDateTime);
        // Without an EndDateTime, When is empty while EventTime still formats the begin.
        Assert.Equal("", new ShiftItemDto { BeginDateTime = day }.When);
        Assert.Equal("2:00 PM", new ShiftItemDto { BeginDateTime = day }.EventTime);
    }

    /// <summary>
    /// Rows: not checked in shows only an enabled check-in, checked in shows only an enabled
    /// check-out, and both checked hides both buttons.
    /// </summary>
    [Theory]
    [InlineData(false, false, true, true, false, false)]
    [InlineData(true, false, false, false, true, true)]
    [InlineData(true, true, false, false, false, false)]
    public void CheckInAndOutButtonsFollowTheShiftsState(bool checkedIn, bool checkedOut, bool showIn, bool inEnabled, bool showOut, bool outEnabled)
    {
        var shift = new ShiftItemDto { CheckedIn = checkedIn, CheckedOut = checkedOut };

        Assert.Equal((showIn, inEnabled, showOut, outEnabled), (shift.ShowCheckIn, shift.CheckInEnabled, shift.ShowCheckOut, shift.CheckOutEnabled));
    }

    /// <summary>
    /// Only the first "Category: " style prefix is cut, a leading colon is kept as is, and null
    /// gives "".
    /// </summary>
    [Theory]
    [InlineData("Category: College Orientation", "College Orientation")]
    [InlineData("A: B: C", "B: C")]
    [InlineData(":Leading", ":Leading")]
    [InlineData(null, "")]
    public void JobNameDisplayDropsTheCategoryPrefix(string jobName, string shown) =>
        Assert.Equal(shown, new AvailableShiftsDto { JobName = jobName }.JobNameDisplay);

    /// <summary>
    /// Type "1" shows date and time, "3" shows the date only, and "0" or unparsable text shows
    /// neither.
    /// </summary>
    [Theory]
    [InlineData("0", false, false)]
    [InlineData("1", true, true)]
    [InlineData("3", true, false)]
    [InlineData("x", false, false)]
    public void ShiftTypeDecidesWhetherDateAndTimeShow(string type, bool date, bool time)
    {
        Assert.Equal((date, time), (new AvailableShiftsDto { ShiftType = type }.ShowEventDate, new AvailableShiftsDto { ShiftType = type }.ShowEventTime));
        // The same rules must hold for ShiftItemDto's integer ShiftType whenever the string
        // parses.
        if (int.TryParse(type, out var number))
        {
            Assert.Equal((date, time), (new ShiftItemDto { ShiftType = number }.ShowEventDate, new ShiftItemDto { ShiftType = number }.ShowEventTime));
        }
    }
}
