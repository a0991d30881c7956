using NorneLin.ViewModels;
using NorneLin.Models;
using CommunityToolkit.Maui.Views;

namespace NorneLin.Views;

public partial class ShiftsPage : ContentPage
{
    /// <summary>
    /// The view model comes from the constructor and becomes the page's binding source.
    /// </summary>
    public ShiftsPage(ShiftsViewModel viewModel)
	{
        InitializeComponent();
        BindingContext = viewModel;
    }
}
