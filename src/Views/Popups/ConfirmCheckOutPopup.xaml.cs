using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Messaging;
using NorneLin.Helpers;
using NorneLin.Messages;
using NorneLin.Models;
using NorneLin.Models.VelriBex;
using NorneLin.ViewModels;

namespace NorneLin.Views.Popups;

public partial class ConfirmCheckOutPopup : Popup
{
	public ConfirmCheckOutPopup(PopupSizeConstants popupSizeConstants, ShiftItemDto shiftItem, ScreenSource screenSource)
	{
		InitializeComponent();

        Size = popupSizeConstants.BottomSheet;

		// Tapping outside returns "no", the same result as cancel.
		ResultWhenUserTapsOutsideOfPopup = "no";  // Make sure popup is not canceled if user taps outside of popup and returns garbage

		// The cast relies on the XAML setting a ConfirmCheckOutViewModel as BindingContext;
		// InitializeComponent must run first.
		ConfirmCheckOutViewModel confirmCheckOutViewModel = (ConfirmCheckOutViewModel)BindingContext;
		confirmCheckOutViewModel.ShiftItem = shiftItem;
        confirmCheckOutViewModel.ScreenSource = screenSource;

        // Only iOS registers for the close message, because CloseAsync from the click handler does
        // not close the popup there; the check-out command is expected to send it. Registration is
        // weak, so it does not keep the popup alive.
        if (!HelperFunctions.IsAndroid)
        {
            // messenger is needed on iOS as the closing of the popup below via CloseAsync does not work on iOS
            WeakReferenceMessenger.Default.Register<CloseCheckOutPopupMessage>(this /* <-- this is the receiver (will receive the message) that will be registered with Default Messenger */, async (r, m) => await OnCloseCheckOutMessageReceivedAsync(m));
        }
    }

    private async Task OnCloseCheckOutMessageReceivedAsync(CloseCheckOutPopupMessage message)
    {
        if (message.Value)  // we want to close the popup ... same code part as in btnCheckOut_Clicked
        {
            await CloseAsync("yes");
        }
    }

    /// <summary>
    /// Both Clicked and CheckOutCommand fire on this button; only Android closes here, so iOS
    /// relies on the message instead.
    /// </summary>
    private async void btnCheckOut_Clicked(object sender, EventArgs e)
	{
        if (HelperFunctions.IsAndroid)
        {
            // attempt to prevent intermittent javaProxyThrowable crash on android
            await CloseAsync("yes");
        }
    }

	private async void btnCancel_Clicked(object sender, EventArgs e)
	{
		await CloseAsync("no");
	}
}
