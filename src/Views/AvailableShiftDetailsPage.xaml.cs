using NorneLin.ViewModels;

namespace NorneLin.Views;

public partial class AvailableShiftDetailsPage : ContentPage
{
    /// <summary>
    /// The view model arrives by constructor injection and becomes the binding context.
    /// </summary>
    public AvailableShiftDetailsPage(AvailableShiftDetailsViewModel viewModel)
    {
        InitializeComponent();
        BindingContext = viewModel;
    }

    private void WebView_Navigating(object sender, WebNavigatingEventArgs e)
    {
        try
        {
            //This code makes sure to open the link using the browser, rather than opening it inside the webview
            if (e.Url.ToLower().StartsWith("http") || e.Url.ToLower().Contains("tel:") || e.Url.ToLower().Contains("mailto:"))
            {
                // Launch is not awaited, so the handler returns at once and cancels the WebView
                // navigation; a failed launch is not caught by the surrounding try.
                Launcher.OpenAsync(new Uri(e.Url)).ConfigureAwait(false);
                e.Cancel = true;
            }
            else
            {
                // Other schemes, such as the initial HTML source, load inside the WebView.
                e.Cancel = false;
            }
        }
        catch (Exception exception)
        {
            Console.WriteLine(exception.Message);
        }
    }
}
