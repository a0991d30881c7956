/*
 * Bottom-sheet popup that asks whether to cancel a shift and closes with "yes" or "no"; on Android
 * the cancel-shift button closes it directly, while on other platforms it waits for a
 * CloseCancelPopupMessage.
 */
using System.Threading.Tasks;
using CommunityToolkit.Maui.Views;
using CommunityToolkit.Mvvm.Messaging;
using NorneLin.Helpers;
using NorneLin.Messages;
using NorneLin.Models;
using NorneLin.Models.VelriBex;
using NorneLin.ViewModels;

namespace NorneLin.Views.Popups;

public partial class ConfirmCancelPopup : Popup
{
  public ConfirmCancelPopup(
      PopupSizeConstants popupSizeConstants,
      ShiftItemDto shiftItem)
  {
    InitializeComponent();
    Size = popupSizeConstants.BottomSheet;
    // Tapping outside gives the same result as the cancel button.
    ResultWhenUserTapsOutsideOfPopup = "no";

    ((ConfirmCancelViewModel)BindingContext).ShiftItem = shiftItem;
    if (!HelperFunctions.IsAndroid)
    {
      // For iOS we need to use a MVVM message to close the popup
      WeakReferenceMessenger.Default.Register<CloseCancelPopupMessage>(
          this,
          async (r, m) =>
          {
            await OnCloseCancelMessageReceivedAsync(m);
          });
    }
  }

  private async Task OnCloseCancelMessageReceivedAsync(
      CloseCancelPopupMessage message)
  {
    // A false message value leaves the popup open.
    if (message.Value)
    {
      await CloseAsync("yes");
    }
  }

  private async void btnCancelShift_Clicked(object sender, System.EventArgs e)
  {
    // On other platforms this handler does nothing, because the registered message does the
    // closing instead.
    if (HelperFunctions.IsAndroid)
    {
      await CloseAsync("yes");
    }
  }

  private async void btnCancel_Clicked(object sender, System.EventArgs e)
  {
    await CloseAsync("no");
  }
}
