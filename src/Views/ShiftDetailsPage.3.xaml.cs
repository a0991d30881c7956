using NorneLin.ViewModels;

namespace NorneLin.Views;

public partial class ShiftDetailsPage : ContentPage
{
	public ShiftDetailsPage(ShiftDetailsViewModel viewModel)
	{
		InitializeComponent();
		BindingContext = viewModel;
	#if ANDROID
		BackButton.Text = "Back";
	#else
		BackButton.Text = "⬅ Back";
	#endif
	}
}
