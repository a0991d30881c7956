/*
 * Binds the page to its view model and, when the search or reset button is pressed, takes the
 * keyboard away from the search bar without awaiting the result.
 */
using CommunityToolkit.Maui.Core.Platform;
using NorneLin.ViewModels;

namespace NorneLin.Views;

public partial class AvailableShiftsPage : ContentPage
{
    public AvailableShiftsPage(AvailableShiftsViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }

    private void SearchBar_SearchButtonPressed(object sender, EventArgs e)
    {
        SearchBar.HideKeyboardAsync(CancellationToken.None);
    }

    private void ResetButton_Clicked(object sender, EventArgs e)
    {
        SearchBar.HideKeyboardAsync(CancellationToken.None);
    }
}
