/*
 * Shared busy flag; setting IsBusy also raises change notification for the derived IsNotBusy.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace NorneLin.ViewModels;

public partial class BaseViewModel : ObservableObject
{
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsNotBusy))]
    bool isBusy;

    public bool IsNotBusy => !IsBusy;

}
