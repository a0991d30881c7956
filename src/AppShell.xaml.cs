/*
 * Loads the Shell's XAML layout, then registers six page types as named routes for string-based
 * Shell navigation.
 */
using NorneLin.Views;

namespace NorneLin;

public partial class AppShell : Shell
{
	public AppShell()
	{
		InitializeComponent();

		// These routes are literal strings; the nameof calls below keep those routes equal to
		// their class names.
		Routing.RegisterRoute("ShiftsPage", typeof(ShiftsPage));
		Routing.RegisterRoute("ShiftDetailsPage", typeof(ShiftDetailsPage));
		Routing.RegisterRoute("SendMessagePage", typeof(SendMessagePage));
		Routing.RegisterRoute(nameof(EditProfilePage), typeof(EditProfilePage));
		Routing.RegisterRoute(nameof(AvailableShiftsPage), typeof(AvailableShiftsPage));
		Routing.RegisterRoute(nameof(AvailableShiftDetailsPage), typeof(AvailableShiftDetailsPage));

    }
}
