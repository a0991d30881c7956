/*
 * Runs each volunteer job once, end to end through the app on the test server. Each test drives a
 * fresh Phone with text commands and asserts on the screen text that comes back. Many tests then
 * ask phone.Service or phone.Server for the current state, so a change seen on screen is also
 * proven to have reached the server. Row numbers in commands such as "View Details 3" count rows
 * in the order the screen lists them.
 */
namespace NorneLin.Tests;

/// <summary>One test a job, through the app as MauiProgram joins it, on the stand-ins.</summary>
public class JobTests
{
    [Fact]
    public void StartLandsOnLoginThenOnHomeOnceSignedIn()
    {
        using var phone = new Phone();
        Assert.StartsWith("=== LoginPage", phone.Screen);
        phone.SignIn();

        // Start relaunches the app. Landing on Home with Ana's name shows that the sign-in made
        // before the relaunch is kept.
        phone.Start();

        Assert.StartsWith("=== HomePage", phone.Screen);
        Assert.Contains("Hello, Ana", phone.Screen);
    }

    [Fact]
    public void SignInWithTheEmailedCodeLeadsHome()
    {
        using var phone = new Phone();
        var screen = phone.Do("type emailAddress ana@example.org", "tap Continue");
        Assert.Contains("check your email for a code", screen);

        // phone.Server.Code supplies the six-digit code the server issued for this address, so the
        // test can enter the right one.
        screen = phone.Do($"type code {phone.Server.Code("ana@example.org")}", "tap Enter");

        Assert.StartsWith("=== HomePage", screen);
        // After sign-in, the user settings hold the e-mail address that was used.
        Assert.Equal("ana@example.org", phone.Service.GetUserSettings().EmailAddress);
    }

    [Fact]
    public void HomeListsTheOrganizationsOfWhoeverSignedIn()
    {
        using var phone = new Phone();
        var screen = phone.SignIn();
        Assert.Contains("harbor-food-bank.png", screen);
        // Ana's second organization shows its logo and both buttons. These row numbers are what
        // "View my shifts 2" and "Search for more shifts 2" refer to elsewhere.
        Assert.Contains("2.\n   (image https://example.org/logos/riverside-shelter.png)\n   [View my shifts]\n   [Search for more shifts]", screen);

        phone.Do("tab Logout", "tap Yes, log out");
        // Signing in as Ben after logging out shows only Ben's organizations. The server lists the
        // organizations of whoever owns the token.
        screen = phone.SignIn("ben@example.org");

        Assert.Contains("Hello, Ben", screen);
        Assert.Contains("Northside Library Friends", screen);
        Assert.DoesNotContain("harbor-food-bank", screen);
    }

    [Fact]
    public void MyShiftsListsByStartTimeAndFilters()
    {
        using var phone = new Phone();
        phone.SignIn();
        var screen = phone.Do("tap View my shifts 1");
        Assert.Contains("Harbor Food Bank", screen);
        // The server orders sign-ups by start time, so both Dishwasher rows come first. The first
        // row offers View Details and the second offers Check Out, because that one is already
        // checked in.
        Assert.Matches(@"1\.\n   Kitchen: Dishwasher\n   \[View Details\]\n2\.\n   Kitchen: Dishwasher\n   \[Check Out\]", screen);
        Assert.Contains("   Kitchen: Prep Cook\n   " + DateTime.Today.AddDays(2).ToString("D") + "\n   9:00 AM - 1:00 PM\n   [Check In]", screen);
        // With the network off, a refresh fails and raises an alert; once it is dismissed, the
        // screen is unchanged. A failed refresh therefore keeps the previous list.
        Assert.Equal(screen, phone.Do("network off", "refresh", "tap OK", "network on"));

        screen = phone.Do("tap search_date", "type SearchBar prep");
        Assert.DoesNotContain("Dishwasher", screen);

        screen = phone.Do("tap Reset");
        Assert.Contains("Dishwasher", screen);
        Assert.StartsWith("=== HomePage", phone.Do("back"));
    }

    [Fact]
    public void DetailsShowTheShiftAndItsCheckIn()
    {
        using var phone = new Phone();
        phone.SignIn();
        var screen = phone.Do("tap View my shifts 1", "tap View Details 2");

        Assert.StartsWith("=== ShiftDetailsPage", screen);
        // The second row is the checked-in Dishwasher shift. Its check-in time shows as today in
        // MM/dd/yyyy hh:mm tt form, followed by the Check Out button.
        Assert.Contains("Kitchen: Dishwasher\n[Send Message]\nChecked in at:\n" + DateTime.Today.ToString("MM/dd/yyyy") + " 07:55 AM", screen);
        Assert.Contains("Wash pots and trays.", screen);
        Assert.Contains("[Check Out]", screen);
        Assert.StartsWith("=== ShiftsPage", phone.Do("back"));
    }

    [Fact]
    public void CheckInAndOutReachTheServer()
    {
        using var phone = new Phone();
        phone.SignIn();
        // The third row is shift 102, Prep Cook. Its Check In button opens a confirmation popup
        // over the list instead of checking in at once.
        var screen = phone.Do("tap View my shifts 1", "tap Check In 3");
        Assert.StartsWith("=== popup over ShiftsPage", screen);

        screen = phone.Do("tap Check In");

        Assert.Equal(["Checked in."], phone.Toasts);
        Assert.Contains("   9:00 AM - 1:00 PM\n   [Check Out]", screen);
        // The service confirms that the server now records the check-in for shift 102 of
        // organization 1.
        Assert.True(phone.Await(phone.Service.GetShiftDetailsAsync(102, 1)).IsCheckedIn);

        // On the details page, the first Check Out opens the popup and the second confirms it.
        screen = phone.Do("tap View Details 3", "tap Check Out", "tap Check Out");

        Assert.Equal("Checked out.", phone.Toasts.Last());
        Assert.Contains("Checked out at:", screen);
        Assert.True(phone.Await(phone.Service.GetShiftDetailsAsync(102, 1)).IsCheckedOut);
    }

    [Fact]
    public void CancelDropsTheShiftAndGoesBack()
    {
        using var phone = new Phone();
        phone.SignIn();
        phone.Do("tap View my shifts 1", "tap View Details 3", "tap Cancel Shift");

        // Cancelling works here because shift 102 has not been checked in; the server refuses to
        // cancel after check-in.
        var screen = phone.Do("tap Yes, cancel");

        Assert.Equal(["Shift cancelled."], phone.Toasts);
        Assert.StartsWith("=== ShiftsPage", screen);
        Assert.DoesNotContain("Prep Cook", screen);
        // The server's list for organization 1 no longer holds shift 102, so the cancel reached
        // the server and was not only removed from the screen.
        Assert.DoesNotContain(phone.Await(phone.Service.GetShiftsAsync(1)).Shifts, s => s.Id == 102);
    }

    [Fact]
    public void SendMessageToTheOrganizer()
    {
        using var phone = new Phone();
        phone.SignIn();
        var screen = phone.Do("tap View my shifts 1", "tap View Details 3", "tap Send Message");
        Assert.Contains("To:\nHarbor Food Bank", screen);

        // After sending, the app shows a thank-you toast and returns to the shift's details page.
        screen = phone.Do("type message Running ten minutes late.", "tap Send");

        Assert.Equal(["Your message has been sent. Thank you!"], phone.Toasts);
        Assert.StartsWith("=== ShiftDetailsPage", screen);
    }

    [Fact]
    public void AvailableShiftsShowOpenShiftsAndTheirDetails()
    {
        using var phone = new Phone();
        phone.SignIn();
        var screen = phone.Do("tap Search for more shifts 2");

        Assert.Contains("1.\n   Adoption Day\n   Greeter\n   [Add Shift]", screen);
        Assert.Contains("Kennel Care\n   Kennel Cleaner", screen);
        // Dog Walker is absent because the server's open list leaves out shifts that are over and
        // shifts the volunteer already holds.
        Assert.DoesNotContain("Dog Walker", screen);
        // As on My Shifts, a failed refresh with the network off leaves the list as it was.
        Assert.Equal(screen, phone.Do("network off", "refresh", "tap OK", "network on"));

        screen = phone.Do("tap View Details 2");
        Assert.StartsWith("=== AvailableShiftDetailsPage", screen);
        Assert.Contains("Clean the kennels and refill water.", screen);
        Assert.StartsWith("=== AvailableShiftsPage", phone.Do("back"));
    }

    [Fact]
    public void AddShiftThenItIsMine()
    {
        using var phone = new Phone();
        phone.SignIn();
        // The second open shift is Kennel Cleaner. The first tap opens its confirmation and the
        // next confirms it.
        phone.Do("tap Search for more shifts 2", "tap Add Shift 2");

        var screen = phone.Do("tap Add Shift");

        Assert.Equal(["Shift added."], phone.Toasts);
        // Once added, the shift leaves the open list, since the server drops shifts the volunteer
        // already holds. It then shows up under organization 2 as "event: job".
        Assert.DoesNotContain("Kennel Cleaner", screen);
        Assert.Contains("Cleaning: Kennel Cleaner", phone.Do("back", "tap View my shifts 2"));
    }

    [Fact]
    public void EditProfileSavesAndShowsTheNewValues()
    {
        using var phone = new Phone();
        phone.SignIn();
        phone.Do("tab Profile", "tap Edit Profile");

        // The postal code may be changed freely, because it is the one optional profile field.
        var screen = phone.Do("type lastName Lopez-Diaz", "type zipCode 99999", "tap Save");

        Assert.Equal(["Your profile has been updated"], phone.Toasts);
        Assert.Contains("Name\nAna Lopez-Diaz\nPostal Code\n99999", screen);
        Assert.Equal("Lopez-Diaz", phone.Await(phone.Service.GetProfileAsync()).Profile.LastName);
    }

    [Fact]
    public void LogOutClearsTheSignInAndShowsLogin()
    {
        using var phone = new Phone();
        phone.SignIn();
        // "Do not log out" keeps the session and returns to Home.
        Assert.StartsWith("=== HomePage", phone.Do("tab Logout", "tap Do not log out"));

        var screen = phone.Do("tab Logout", "tap Yes, log out");

        Assert.StartsWith("=== LoginPage", screen);
        Assert.Null(phone.Service.GetToken());
        // After logout, the token is gone, so a relaunch starts on Login rather than Home.
        phone.Start();
        Assert.StartsWith("=== LoginPage", phone.Screen);
    }
}
