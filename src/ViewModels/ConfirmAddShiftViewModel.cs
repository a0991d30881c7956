/*
 * Confirmation screen model for taking an available shift: AddShift broadcasts an AddShiftMessage
 * on the default weak-reference messenger, and whichever recipient is registered carries out the
 * request.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using NorneLin.Messages;
using NorneLin.Models;
using NorneLin.Models.VelriBex;
using NorneLin.Services;

namespace NorneLin.ViewModels;

public partial class ConfirmAddShiftViewModel: BaseViewModel
{
  [ObservableProperty]
  private AvailableShiftsDto shiftItem;
  
  public string AddShiftLabel => "Confirm Add Shift";
  
  public string ConfirmAddShiftButtonLabel => "Add Shift";
  
  public string CancelButtonLabel => "Go back";

  public ConfirmAddShiftViewModel() {}

  [RelayCommand]
  public void AddShift()
  {
    // ShiftItem must be set before the command runs; its ShiftId is text, and int.Parse throws on
    // non-numeric input.
    WeakReferenceMessenger.Default.Send(new AddShiftMessage(new CheckInOutMessageDto()
    {
      ScreenSource = ScreenSource.AvailableShifts,
      ShiftId = int.Parse(ShiftItem.ShiftId),
      OrganizationId = ShiftItem.OrganizationId,
    }));
  }
}
