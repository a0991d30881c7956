using CommunityToolkit.Maui.Views;
using NorneLin.Models;
using NorneLin.Helpers;
using NorneLin.Messages;
using NorneLin.ViewModels;
using CommunityToolkit.Mvvm.Messaging;
namespace NorneLin.Views.Popups;

public partial class ConfirmCheckInPopup : Popup
{
    public ConfirmCheckInPopup(PopupSizeConstants popupSizeConstants, Models.VelriBex.ShiftItemDto shiftItem, ScreenSource screenSource)
    {
        InitializeComponent();

        Size = popupSizeConstants.BottomSheet;
        // Tapping outside counts as a cancel, matching btnCancel.
        ResultWhenUserTapsOutsideOfPopup = "no";

        // The view model is created by the XAML BindingContext in InitializeComponent, so this
        // cast must follow it.
        var vm = (ConfirmCheckInViewModel)BindingContext;
        vm.ShiftItem = shiftItem;
        vm.ScreenSource = screenSource;

        //not on Android - the popup stays open until a close message tells it the check in is done
        if (!HelperFunctions.IsAndroid)
        {
            // The popup is registered with its own lifetime, which the shown code never
            // unregisters from.
            WeakReferenceMessenger.Default.Register<CloseCheckInPopupMessage>(this, async (r, m) =>
        {
            await OnCloseCheckInMessageReceivedAsync(m);
        });
        }
    }

    private async Task OnCloseCheckInMessageReceivedAsync(CloseCheckInPopupMessage message)
    {
        // A false close message leaves the popup open.
        if (message.Value == true)
        {
            await CloseAsync("yes");
        }
    }

    private async void btnCheckIn_Clicked(object sender, EventArgs e)
    {
        //Android: just close the bottom sheet now - android handles this pop up differently
        if (HelperFunctions.IsAndroid)
        {
            // The button's CheckInCommand is bound too, so the command still runs.
            await CloseAsync("yes");
        }
    }

    private async void btnCancel_Clicked(object sender, EventArgs e)
    {
        await CloseAsync("no");
    }
}
