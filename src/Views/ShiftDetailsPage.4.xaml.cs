using NorneLin.ViewModels;
using System;
using System.Linq;
using System.Diagnostics;

namespace NorneLin.Views
{
    public partial class ShiftDetailsPage : ContentPage
    {
        /// <summary>
        /// The view model is expected to arrive through constructor injection and becomes the
        /// binding context.
        /// </summary>
        public ShiftDetailsPage(ShiftDetailsViewModel? viewModel)
        {
            InitializeComponent();
            BindingContext = viewModel;
        }

        /// <summary>
        /// async void is needed to override the lifecycle hook, so an exception from
        /// InitializePageAsync is not observed by any caller.
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();

            // The view model is nullable; when none is bound, neither the subscription nor the
            // initialization happens.
            if (BindingContext is ShiftDetailsViewModel viewModel)
            {
                // Subscribe to SeekContactRequested event; unsubscribed in OnDisappearing
                viewModel.SeekContactRequested += ViewModel_SeekContactRequested;

                // Call the ViewModel's async initialization method
                await viewModel.InitializePageAsync();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            if (BindingContext is ShiftDetailsViewModel viewModel)
            {
                // Unsubscribe from SeekContactRequested event to prevent memory leaks
                viewModel.SeekContactRequested -= ViewModel_SeekContactRequested;
            }
        }

        // Event handler for SeekContactRequested from ShiftDetailsViewModel
        private async void ViewModel_SeekContactRequested(object? sender, EventArgs e)
        {
            if (BindingContext is ShiftDetailsViewModel viewModel)
            {
                // Both choices act on the sign-up, so the sheet is not offered without one.
                if (viewModel.MySignUpInfo == null)
                {
                    await DisplayAlert("Error", "Sign-up details not found.", "OK");
                    return;
                }

                // The chosen button's text comes back as the result, so these labels must match
                // the case strings below exactly; Cancel, or dismissing the sheet, returns a value
                // that falls to default.
                string action = await DisplayActionSheet(
                    "Contact Preference",
                    "Cancel",
                    null,
                    "Reveal for this shift",
                    "Seek permanent reveal for this signup"
                );

                switch (action)
                {
                    case "Reveal for this shift":
                        Debug.WriteLine("ShiftDetailsPage: Reveal for this shift.");
                        await viewModel.HandleOneShiftRevealAsync();
                        break;
                    case "Seek permanent reveal for this signup":
                        Debug.WriteLine("ShiftDetailsPage: Seek permanent reveal for this signup.");
                        await viewModel.HandleSeekPermanentRevealAsync();
                        break;
                    default:
                        // User cancelled the action sheet
                        break;
                }
            }
        }
    }
}
