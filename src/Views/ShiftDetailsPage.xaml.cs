using CommunityToolkit.Maui.Views;
using Microsoft.Maui.ApplicationModel;
using NorneLin.Delegates;
using NorneLin.ViewModels;



namespace NorneLin.Views;

public partial class ShiftDetailsPage : ContentPage
{

    public ShiftDetailsPage(ShiftDetailsViewModel viewModel)
    {
        InitializeComponent();
         BindingContext = viewModel;
       
    }

   
    private void WebView_Navigating(object sender, WebNavigatingEventArgs e)
    {
        try
        {
            // A lowercase "http" prefix also covers https; tel: and mailto: match anywhere in the
            // URL.
            if (e.Url.ToLower().StartsWith("http") || e.Url.ToLower().Contains("tel:") || e.Url.ToLower().Contains("mailto:"))
            {
                Launcher.OpenAsync(new Uri(e.Url)).ConfigureAwait(false);
                // Cancelling stops the embedded view from also loading the link, so it opens only
                // outside the app.
                e.Cancel = true;
            }
            else
            {
                // Everything else loads in place.
                e.Cancel = false;
            }
        }
        catch(Exception ex) { 
            Console.WriteLine(ex.Message);  
        }
        


    }
}
