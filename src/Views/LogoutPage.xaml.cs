/*
 * Logout page whose XAML bindings resolve against the view model passed to its constructor.
 */
using NorneLin.ViewModels;

namespace NorneLin.Views;

public partial class LogoutPage : ContentPage
{
	public LogoutPage(LogoutViewModel viewModel)
	{
		InitializeComponent();
        // Setting the binding context after InitializeComponent lets the loaded XAML bindings pick
        // it up.
        BindingContext = viewModel;
	}
}
