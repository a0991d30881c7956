/*
 * Code-behind for the shifts page: it receives ShiftsViewModel through its constructor, builds the
 * list's item template, binds the view model and hides the keyboard on search.
 */
using NorneLin.ViewModels;
using NorneLin.Models;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Maui.Core.Platform;

namespace NorneLin.Views;

public partial class ShiftsPage : ContentPage
{
    public ShiftsPage(ShiftsViewModel viewModel)
	{
        InitializeComponent();
        ShiftsCollection.ItemTemplate = CreateShiftItemTemplate();
        BindingContext = viewModel;
    }

    private void SearchBar_SearchButtonPressed(object sender, EventArgs e)
    {
        SearchBar.HideKeyboardAsync(CancellationToken.None);
    }
}
