/*
 * Confirmation screen model for cancelling a booked shift; CancelShift sends a CancelShiftMessage
 * carrying the shift and organization ids through the default messenger.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using NorneLin.Messages;
using NorneLin.Models;
using NorneLin.Models.VelriBex;
using NorneLin.Services;

namespace NorneLin.ViewModels;

public partial class ConfirmCancelViewModel: BaseViewModel
{
  [ObservableProperty]
  private ShiftItemDto shiftItem;

  public string CancelLabel => "Confirm Cancel Shift";

  public string ConfirmCancelButtonLabel => "Yes, cancel";
  public string CancelButtonLabel => "Do not cancel";

  public ConfirmCancelViewModel()
  {
  }
  
   [RelayCommand]
  public void CancelShift()
  {
    // ScreenSource is not assigned here, and ShiftItem must be set before the command runs.
    WeakReferenceMessenger.Default.Send(new CancelShiftMessage(new CheckInOutMessageDto()
    {
      ShiftId = ShiftItem.Id,
      OrganizationId = ShiftItem.OrganizationId,
    }));
  }
}
