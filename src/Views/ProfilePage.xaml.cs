/*
 * Binds the page to the singleton ProfileViewModel and runs its profile command every time the
 * page appears, so the profile is fetched again on each visit.
 */
using NorneLin.ViewModels;

namespace NorneLin.Views;

public partial class ProfilePage : ContentPage
{
    private readonly ProfileViewModel viewModel;

    public ProfilePage(ProfileViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = this.viewModel = viewModel;
    }

    protected override void OnAppearing()
    {
        base.OnAppearing();
        viewModel.GetProfileCommand.Execute(null);
    }
}
