/*
 * A page that takes its view model through the constructor and binds its XAML to it.
 */
using CommunityToolkit.Maui.Views;
using NorneLin.ViewModels;

namespace NorneLin.Views;

public partial class SendMessagePage : ContentPage
{
	public SendMessagePage(SendMessageViewModel viewModel)
	{
        InitializeComponent();
        BindingContext = viewModel;
    }
}
