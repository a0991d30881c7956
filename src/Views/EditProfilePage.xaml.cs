using NorneLin.ViewModels;

namespace NorneLin.Views;

public partial class EditProfilePage : ContentPage
{
    /// <summary>
    /// Shares the ProfileViewModel of ProfilePage, so the edits land in the profile it shows.
    /// </summary>
    public EditProfilePage(ProfileViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }
}
