/*
 * Binds the page to HomeViewModel and, each time the page appears, awaits the view model's loading
 * of organizations.
 */
using NorneLin.ViewModels;

namespace NorneLin.Views;

public partial class HomePage : ContentPage
{
    private readonly HomeViewModel viewModel;

    public HomePage(HomeViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = this.viewModel = viewModel;
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();
        await viewModel.InitializeOrganizations();
    }
}
