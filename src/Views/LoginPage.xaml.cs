/*
 * Login page that binds the injected view model and, when the email or code button is clicked,
 * closes the soft keyboard of the matching entry field.
 */
using CommunityToolkit.Maui.Core.Platform;
using NorneLin.ViewModels;

namespace NorneLin.Views;

public partial class LoginPage : ContentPage
{
    public LoginPage(LoginViewModel viewModel)
	{
		InitializeComponent();
		// The page's XAML bindings resolve against this injected view model.
		BindingContext = viewModel;
    }

    private void EnterEmailButton_Clicked(object sender, EventArgs e)
    {
        this.emailAddress.HideKeyboardAsync(CancellationToken.None);
    }

    private void AuthenticateButton_Clicked(object sender, EventArgs e)
    {
        this.code.HideKeyboardAsync(CancellationToken.None);
    }
}
