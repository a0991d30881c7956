/*
 * Confirmation screen model for checking out: the caller sets ShiftItem and ScreenSource, and
 * CheckOut forwards both ids and that source in a CheckOutMessage through the default messenger.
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

public partial class ConfirmCheckOutViewModel: BaseViewModel
{
  [ObservableProperty]
  private ShiftItemDto shiftItem;

  public ScreenSource ScreenSource { get; set; }
  
  /// <summary>
  /// Evaluated on every read in the current culture's short time format; nothing raises change
  /// notification, so a bound view shows the time it last read.
  /// </summary>
  public string CheckOutLabelWithTime => "Confirm Check out: " + DateTime.Now.ToString("t");
  public string CheckOutLabel => "Confirm Check out";

  public string CheckOutButtonLabel => "Check Out";
  public string CancelButtonLabel => "Not yet";

  public ConfirmCheckOutViewModel() {}
  
  [RelayCommand]
  public void CheckOut()
  {
    WeakReferenceMessenger.Default.Send(new CheckOutMessage(new CheckInOutMessageDto()
    {
      ScreenSource = ScreenSource,
      ShiftId = ShiftItem.Id,
      OrganizationId = ShiftItem.OrganizationId,
    }));
  }

}
