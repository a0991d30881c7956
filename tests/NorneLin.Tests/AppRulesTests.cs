/*
 * Tests the input checks and error paths under the volunteer jobs. Each test drives a fresh Phone
 * with text commands and asserts on the screen text that comes back. Some steps call phone.Service
 * directly to change the server's state behind the app's back, so the app's next request meets a
 * refusal. Alerts must repeat the server's reason word for word. The last test also points the
 * service at an address with no test server behind it, to check how a failed transport is
 * reported.
 */
using NorneLin.Models;

namespace NorneLin.Tests;

/// <summary>The checks and error paths the jobs rest on, through the running app and its service.</summary>
public class AppRulesTests
{
    [Fact]
    public void SignInIgnoresBlankInputAndShowsTheServersReasons()
    {
        using var phone = new Phone();
        // Tapping Continue with the e-mail box empty leaves the login form as it was, with the box
        // still blank and no alert.
        Assert.Contains("<emailAddress: >\n[Continue]", phone.Do("tap Continue"));

        var screen = phone.Do("type emailAddress nobody@example.org", "tap Continue");
        Assert.Contains("!!! ALERT: Error!\nNo volunteer with this e-mail address.", screen);

        // After the alert is dismissed, a two-digit code ends with no alert at all. A six-digit
        // wrong code does reach the server, which answers with its "Wrong code." refusal.
        phone.Do("tap OK", "type emailAddress ana@example.org", "tap Continue", "type code 12", "tap Enter");
        Assert.Null(phone.Host.Alert);
        screen = phone.Do("type code 999999", "tap Enter");
        Assert.Contains("Wrong code.", screen);

        // Going back from the code step returns to the e-mail form and leaves the code entry's
        // Text null, so an old code does not carry over.
        screen = phone.Do("tap OK", "tap Back");
        Assert.Contains("<emailAddress: >\n[Continue]", screen);
        Assert.Null(phone.Host.Page.FindByName<Entry>("code").Text);
    }

    [Fact]
    public void MyShiftsFilterByDateAndSortByEvent()
    {
        using var phone = new Phone();
        phone.SignIn();
        // Signs Ana up for shift 104 of organization 1 through the service before the list opens,
        // so the app loads four of her shifts.
        phone.Await(phone.Service.AddShift(104, 1));
        phone.Do("tap View my shifts 1", "tap search_date");

        // With the date set two days ahead, only shifts on that day stay: Prep Cook remains and
        // the Dishwasher rows go.
        var screen = phone.Do($"date date {DateTime.Today.AddDays(2):yyyy-MM-dd}");
        Assert.DoesNotContain("Dishwasher", screen);
        Assert.Contains("Prep Cook", screen);

        // Clearing the date brings back all four rows, ordered by start time, with Driver fourth.
        // Sorting by Job name then moves Driver to first place. The sort menu on this page offers
        // no Location name choice.
        Assert.Contains("4.\n   Driver", phone.Do("date date clear"));
        Assert.DoesNotContain("[Location name]", phone.Do("tap Sort"));
        Assert.Contains("1.\n   Driver", phone.Do("tap Job name"));
    }

    [Fact]
    public void AvailableShiftsFilterByDateAndTextAndSortByLocation()
    {
        using var phone = new Phone();
        phone.SignIn();
        phone.Do("tap Search for more shifts 2", "tap search_date");

        // Sorting open shifts by Location name puts Kennel Care first. Typing "lobby" keeps
        // Greeter and drops the kennel rows.
        Assert.Contains("1.\n   Kennel Care", phone.Do("tap Sort", "tap Location name"));
        var screen = phone.Do("type SearchBar lobby");
        Assert.Contains("Greeter", screen);
        Assert.DoesNotContain("Kennel", screen);
        // Reset restores the default order, with Adoption Day first. Picking the date four days
        // ahead then leaves Kennel Care and drops Greeter.
        Assert.Contains("1.\n   Adoption Day", phone.Do("tap Reset"));
        screen = phone.Do($"date date {DateTime.Today.AddDays(4):yyyy-MM-dd}");
        Assert.Contains("1.\n   Kennel Care", screen);
        Assert.DoesNotContain("Greeter", screen);
    }

    [Fact]
    public void ARefusalFromTheServerShowsAsAnAlertAndKeepsThePopupOpen()
    {
        using var phone = new Phone();
        phone.SignIn();
        phone.Do("tap View my shifts 1", "tap View Details 3");
        // Checks in on shift 102 through the service while the app still shows it as not checked
        // in. The popup's Check In is therefore refused by the server with "You are already
        // checked in."
        phone.Await(phone.Service.ShiftCheckIn(102, 1));

        // The first tap opens the popup and the second confirms it. On refusal the popup stays
        // over the details page, the reason shows as an alert, and no toast appears.
        var screen = phone.Do("tap Check In", "tap Check In");

        Assert.StartsWith("=== popup over ShiftDetailsPage", screen);
        Assert.Contains("!!! ALERT: Unable to Check In\nYou are already checked in.", screen);
        Assert.Empty(phone.Toasts);
    }

    [Fact]
    public void AddingAFullShiftIsRefused()
    {
        using var phone = new Phone();
        phone.SignIn();

        // The first open shift has no free spot, yet the app still lets it be tapped. The server
        // refuses because spots minus sign-ups is zero or less.
        var screen = phone.Do("tap Search for more shifts 2", "tap Add Shift 1", "tap Add Shift");

        Assert.Contains("!!! ALERT: Unable to Add Shift\nNo spot left on this shift.", screen);
    }

    [Fact]
    public void ABlankRequiredFieldIsNotSentAndItsMessageShows()
    {
        using var phone = new Phone();
        phone.SignIn();
        phone.Do("tab Profile", "tap Edit Profile");

        // A mobile number of two spaces counts as blank, and an empty postal code is allowed.
        var screen = phone.Do("type mobileNumber  ", "type zipCode", "tap Save");

        Assert.Contains("!!! ALERT: Error!\nMobile Number is required.", screen);
        // The alert text uses "Mobile Number" with a capital N, which is ProfileInput's wording
        // rather than the server's "Mobile number". The stored number is also still 555-0101, so
        // the app stopped the save before sending it.
        Assert.Equal("555-0101", phone.Await(phone.Service.GetProfileAsync()).Profile.MobileNumber);
    }

    [Fact]
    public void ProfileInputNeedsEverythingButThePostalCode()
    {
        // ZipCode is left unset and the input is still valid, because the postal code is the only
        // optional field.
        var input = new ProfileInput { Email = "a@b.c", FirstName = "A", LastName = "B", MobileNumber = "1" };
        Assert.True(input.IsValid());
        Assert.Equal("", input.GetValidationMessage());

        var blank = new ProfileInput { Email = " ", FirstName = "A", LastName = "", MobileNumber = null };
        Assert.False(blank.IsValid());
        // A field of spaces counts as blank, just like an empty string or null. Messages come in
        // field order, each ending with Environment.NewLine.
        Assert.Equal($"Email is required.{Environment.NewLine}Last Name is required.{Environment.NewLine}Mobile Number is required.{Environment.NewLine}", blank.GetValidationMessage());
    }

    [Fact]
    public void TheServiceMapsRefusalsAndTransportFailures()
    {
        using var phone = new Phone();
        phone.SignIn();

        // A refusal leaves Message null and puts the server's reason in ErrorMessage. A success
        // does the opposite: Message holds the server's reason and ErrorMessage is null.
        var refused = phone.Await(phone.Service.ShiftCheckOut(102, 1));
        Assert.Equal((false, null, "Check in before checking out."), (refused.IsSuccessful, refused.Message, refused.ErrorMessage));
        var done = phone.Await(phone.Service.ShiftCheckIn(102, 1));
        Assert.Equal((true, "Checked in.", null), (done.IsSuccessful, done.Message, done.ErrorMessage));

        // Points the service at port 9 on the loopback address, where no test server listens. Per
        // the server's header comment, VELRIBEX_API takes the place of Constants.VelriBexApi.
        Environment.SetEnvironmentVariable("VELRIBEX_API", "http://127.0.0.1:9");
        var unreachable = phone.Await(phone.Service.AddShift(203, 2));
        Assert.Equal((false, null), (unreachable.IsSuccessful, unreachable.ErrorMessage));
        // A transport failure gives IsSuccessful false with no ErrorMessage, and a shift list that
        // fails to load comes back empty. The stored sign-in e-mail survives both failures.
        Assert.Empty(phone.Await(phone.Service.GetShiftsAsync(1)).Shifts);
        Assert.Equal("ana@example.org", phone.Service.GetUserSettings().EmailAddress);
    }
}
