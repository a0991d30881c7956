/*
 * Confirmation screen model for checking in: the caller sets ShiftItem and ScreenSource, and
 * CheckIn forwards both ids and that source in a CheckInMessage through the default messenger.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using NorneLin.Helpers;
using NorneLin.Messages;
using NorneLin.Models;
using NorneLin.Models.VelriBex;
using NorneLin.Services;

namespace NorneLin.ViewModels;

public partial class ConfirmCheckInViewModel: BaseViewModel
{
  [ObservableProperty]
  private ShiftItemDto shiftItem;

  public ScreenSource ScreenSource { get; set; }

  /// <summary>
  /// Evaluated on every read in the current culture's short time format; no change notification is
  /// raised, so a bound view keeps the time from its last read.
  /// </summary>
  public string CheckInLabelWithTime => "Confirm Check in: " + DateTime.Now.ToString("t");
  public string CheckInLabel => "Confirm Check in";

  public string CheckInButtonLabel => "Check In";
  public string CancelButtonLabel => "Not yet";

  public ConfirmCheckInViewModel() {}
  
   [RelayCommand]
  public void CheckIn()
  {
    WeakReferenceMessenger.Default.Send(new CheckInMessage(new CheckInOutMessageDto()
    {
      ScreenSource = ScreenSource,
      ShiftId = ShiftItem.Id,
      OrganizationId = ShiftItem.OrganizationId,
    }));
  }

}
