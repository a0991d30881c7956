/*
 * Shows a bottom-sheet popup of sort choices: each sort button closes it with a string ("Date",
 * "Job name", "Location name"), and cancelling or tapping outside gives "no". The caller reads the
 * chosen sort from the popup's result.
 */
using System;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;
using NorneLin.Models;
using NorneLin.ViewModels;

namespace NorneLin.Views.Popups;

public partial class SortShiftsPopup : Popup
{
    public SortShiftsPopup(PopupSizeConstants popupSizeConstants, SortShiftsBy sortShiftsBy, ShiftsPageType shiftsPageType)
    {
        InitializeComponent();

        Size = popupSizeConstants.BottomSheet;
        ResultWhenUserTapsOutsideOfPopup = "no";

        // The cast needs the BindingContext that InitializeComponent sets up to be a
        // SortShiftsViewModel, so it must run after that call.
        var vm = (SortShiftsViewModel)BindingContext;
        vm.SortShiftsBy = sortShiftsBy;
        vm.ShiftsPageType = shiftsPageType;
    }

    private async void btnCancel_Clicked(object sender, EventArgs e)
    {
        await CloseAsync("no");
    }

    private async void btnSortByDate_Clicked(object sender, EventArgs e)
    {
        await CloseAsync("Date");
    }

    private async void btnSortByJob_Clicked(object sender, EventArgs e)
    {
        await CloseAsync("Job name");
    }

    private async void btnSortByLocation_Clicked(object sender, EventArgs e)
    {
        await CloseAsync("Location name");
    }
}
