/*
 * Shows a bottom-sheet popup to confirm adding a shift and closes with "yes" or "no" as its
 * result. On Android the add button closes it with "yes" at once; on other platforms the
 * constructor registers for a CloseAddShiftPopupMessage, and only a true value closes it with
 * "yes". Cancel and tapping outside both give "no".
 */
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Messaging;

using NorneLin.Helpers;
using NorneLin.Messages;
using NorneLin.Models;
using NorneLin.Models.VelriBex;
using NorneLin.ViewModels;

namespace NorneLin.Views.Popups;
public partial class ConfirmAddShiftPopup : Popup
{
    public ConfirmAddShiftPopup(PopupSizeConstants popupSizeConstants, AvailableShiftsDto shiftItem)
    {
        InitializeComponent();
        this.Size = popupSizeConstants.BottomSheet;
        this.ResultWhenUserTapsOutsideOfPopup = "no";

        ((ConfirmAddShiftViewModel)BindingContext).ShiftItem = shiftItem;

        if (!HelperFunctions.IsAndroid)
        {
            WeakReferenceMessenger.Default.Register<CloseAddShiftPopupMessage>(this, async (r, m) => await OnCloseAddShiftMessageReceivedAsync(m));
        }
    }

    private async Task OnCloseAddShiftMessageReceivedAsync(CloseAddShiftPopupMessage message)
    {
        // A false value leaves the popup open.
        if (message.Value)
        {
            await this.CloseAsync("yes");
        }
    }

    private async void btnAddShift_Clicked(object sender, EventArgs e)
    {
        // On other platforms this handler does nothing, and closing waits for the message.
        if (HelperFunctions.IsAndroid)
        {
            await this.CloseAsync("yes");
        }
    }
    private async void btnCancel_Clicked(object sender, EventArgs e)
    {
        await this.CloseAsync("no");
    }
}
