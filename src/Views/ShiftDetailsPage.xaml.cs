/*
 * Shows one shift's details in a page built in code, bound by property name to a
 * ShiftDetailsViewModel, with an HTML description whose link taps go to the system launcher.
 */
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.ApplicationModel;
using NorneLin.Controls;
using CommunityToolkit.Maui.Behaviors;
using NorneLin.ViewModels;



namespace NorneLin.Views;

public partial class ShiftDetailsPage : ContentPage
{
    WebView webView;

    public ShiftDetailsPage(ShiftDetailsViewModel viewModel)
    {
        InitializeComponent();
         // Every binding path set in InitializeComponent resolves against this view model.
         BindingContext = viewModel;
       
    }

   
    private void WebView_Navigating(object sender, WebNavigatingEventArgs e)
    {
        try
        {
            if (e.Url.ToLower().StartsWith("http") || e.Url.ToLower().Contains("tel:") || e.Url.ToLower().Contains("mailto:"))
            {
                Launcher.OpenAsync(new Uri(e.Url)).ConfigureAwait(false);
                e.Cancel = true;
            }
            else
            {
                e.Cancel = false;
            }
        }
        catch(Exception ex) { 
            Console.WriteLine(ex.Message);  
        }
        


    }

    /// <summary>
    /// Builds the page layout and its bindings.
    /// </summary>
    void InitializeComponent()
    {
        Shell.SetNavBarIsVisible(this, false);
        Shell.SetTabBarIsVisible(this, false);

        var pageGrid = new Grid
        {
            Padding = new Thickness(0),
            ColumnDefinitions = { new ColumnDefinition(GridLength.Star) },
            RowDefinitions =
            {
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Auto),
                new RowDefinition(GridLength.Star),
                new RowDefinition(GridLength.Auto)
            }
        };

        // Header with back arrow, page title and organization
        var headerGrid = new Grid
        {
            Margin = new Thickness(15, 20, 0, 0),
            RowDefinitions = { new RowDefinition(GridLength.Auto), new RowDefinition(GridLength.Auto) },
            ColumnDefinitions = { new ColumnDefinition(new GridLength(50)), new ColumnDefinition(GridLength.Star) }
        };

        var backImage = new Image
        {
            Source = ImageSource.FromFile("back_arrow"),
            HeightRequest = 30
        };
        backImage.Behaviors.Add(CreateIconTintBehavior());
        var backTap = new TapGestureRecognizer();
        backTap.SetBinding(TapGestureRecognizer.CommandProperty, "GoBackCommand");
        backImage.GestureRecognizers.Add(backTap);
        headerGrid.Add(backImage, 0, 0);

        var pageHeaderLabel = new Label
        {
            Style = Resource<Style>("HeadingLabel"),
            Margin = new Thickness(5, 0, 0, 0)
        };
        pageHeaderLabel.SetBinding(Label.TextProperty, "PageHeader");
        headerGrid.Add(pageHeaderLabel, 1, 0);

        var organizationLabel = new Label
        {
            Margin = new Thickness(5, 0, 0, 10),
            Style = Resource<Style>("ShiftDetailsOrganizationLabel")
        };
        organizationLabel.SetBinding(Label.TextProperty, "OrganizationName");
        headerGrid.Add(organizationLabel, 1, 1);
        Grid.SetColumnSpan(organizationLabel, 2);

        pageGrid.Add(headerGrid, 0, 0);

        // Shift summary
        var summaryLayout = new VerticalStackLayout
        {
            Padding = new Thickness(30, 5)
        };

        var titleLayout = new VerticalStackLayout
        {
            Margin = new Thickness(0, 15, 0, 0)
        };

        var opportunityLabel = new Label
        {
            FontSize = 20,
            FontAttributes = FontAttributes.Bold,
            Style = Resource<Style>("ShiftDetailsHeaderLabel"),
            Margin = new Thickness(0, 0, 0, 10)
        };
        opportunityLabel.SetBinding(Label.TextProperty, "Shift.Opportunity");
        opportunityLabel.SetBinding(VisualElement.IsVisibleProperty, "Shift.ShowEventName");
        titleLayout.Children.Add(opportunityLabel);

        var shiftTitleLabel = new Label
        {
            Margin = new Thickness(0, 0, 0, 5),
            FontSize = 20,
            Style = Resource<Style>("ShiftDetailsHeaderLabel"),
            FontAttributes = FontAttributes.Bold
        };
        shiftTitleLabel.SetBinding(Label.TextProperty, "Shift.Title");
        titleLayout.Children.Add(shiftTitleLabel);

        summaryLayout.Children.Add(titleLayout);

        var dateLayout = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            Margin = new Thickness(0, 10, 0, 0)
        };
        dateLayout.SetBinding(VisualElement.IsVisibleProperty, "Shift.ShowEventDate");

        var dateImage = new Image
        {
            Source = ImageSource.FromFile("date"),
            Style = Resource<Style>("ShiftDetailIcon")
        };
        dateImage.Behaviors.Add(CreateIconTintBehavior());
        dateLayout.Children.Add(dateImage);

        var dateLabel = new Label
        {
            Margin = new Thickness(7, 5, 0, 0),
            Style = Resource<Style>("ShiftDetailsLabel")
        };
        dateLabel.SetBinding(Label.TextProperty, "Shift.EventDate");
        dateLayout.Children.Add(dateLabel);

        summaryLayout.Children.Add(dateLayout);

        var timeLayout = new StackLayout
        {
            Orientation = StackOrientation.Horizontal,
            Margin = new Thickness(0, 0, 0, 0)
        };
        timeLayout.SetBinding(VisualElement.IsVisibleProperty, "Shift.ShowEventTime");

        var timeImage = new Image
        {
            Source = ImageSource.FromFile("time"),
            Style = Resource<Style>("ShiftDetailIcon")
        };
        timeImage.Behaviors.Add(CreateIconTintBehavior());
        timeLayout.Children.Add(timeImage);

        var timeLabel = new Label
        {
            Margin = new Thickness(7, 5, 0, 0),
            Style = Resource<Style>("ShiftDetailsLabel")
        };
        timeLabel.SetBinding(Label.TextProperty, "Shift.EventTime");
        timeLayout.Children.Add(timeLabel);

        summaryLayout.Children.Add(timeLayout);

        var envelopeIcon = new FontImageSource
        {
            FontFamily = "FAR",
            Glyph = "\uF0E0",
            Size = 20
        };
        envelopeIcon.SetAppThemeColor(FontImageSource.ColorProperty, Resource<Color>("Black"), Resource<Color>("White"));

        var sendMessageButton = new Button
        {
            Style = Resource<Style>("ButtonOutline"),
            Margin = new Thickness(0, 10, 0, 10),
            ImageSource = envelopeIcon
        };
        sendMessageButton.SetBinding(Button.TextProperty, "SendMessageLabel");
        sendMessageButton.SetBinding(Button.CommandProperty, "SendMessageCommand");
        summaryLayout.Children.Add(sendMessageButton);

        var checkedInLayout = new VerticalStackLayout
        {
            Padding = new Thickness(0, 10, 0, 10)
        };
        checkedInLayout.SetBinding(VisualElement.IsVisibleProperty, "IsCheckedIn");

        var checkedInAtLabel = new Label
        {
            Style = Resource<Style>("ShiftDetailsLabel")
        };
        checkedInAtLabel.SetBinding(Label.TextProperty, "CheckedInAtLabel");
        checkedInLayout.Children.Add(checkedInAtLabel);

        var checkInDateLabel = new Label
        {
            Style = Resource<Style>("ShiftDetailsLabel"),
            LineBreakMode = LineBreakMode.WordWrap
        };
        checkInDateLabel.SetBinding(Label.TextProperty, "CheckInDateFormatted");
        checkedInLayout.Children.Add(checkInDateLabel);

        summaryLayout.Children.Add(checkedInLayout);

        var checkedOutLayout = new VerticalStackLayout
        {
            Padding = new Thickness(0, 10, 0, 10)
        };
        checkedOutLayout.SetBinding(VisualElement.IsVisibleProperty, "IsCheckedOut");

        var checkedOutAtLabel = new Label
        {
            Style = Resource<Style>("ShiftDetailsLabel")
        };
        checkedOutAtLabel.SetBinding(Label.TextProperty, "CheckedOutAtLabel");
        checkedOutLayout.Children.Add(checkedOutAtLabel);

        var checkOutDateLabel = new Label
        {
            Style = Resource<Style>("ShiftDetailsLabel"),
            LineBreakMode = LineBreakMode.WordWrap
        };
        checkOutDateLabel.SetBinding(Label.TextProperty, "CheckOutDateFormatted");
        checkedOutLayout.Children.Add(checkOutDateLabel);

        summaryLayout.Children.Add(checkedOutLayout);

        pageGrid.Add(summaryLayout, 0, 1);

        // Shift details heading
        var detailsHeadingLayout = new VerticalStackLayout
        {
            Padding = new Thickness(20, 0)
        };
        detailsHeadingLayout.SetBinding(VisualElement.IsVisibleProperty, "Shift.HasDescription");

        var detailsHeadingLabel = new Label
        {
            Margin = new Thickness(10, 10, 10, 10),
            Style = Resource<Style>("ShiftDetailsLabel")
        };
        detailsHeadingLabel.SetBinding(Label.TextProperty, "ShiftDetailsLabel");
        detailsHeadingLayout.Children.Add(detailsHeadingLabel);

        pageGrid.Add(detailsHeadingLayout, 0, 2);

        // Shift description, as HTML or as plain text
        var descriptionGrid = new Grid
        {
            RowDefinitions = { new RowDefinition(GridLength.Star) },
            ColumnDefinitions = { new ColumnDefinition(GridLength.Star) },
            Padding = new Thickness(30, 0)
        };

        var descriptionWebView = new ContentSizedWebView();
        webView = descriptionWebView;
        descriptionWebView.Navigating += WebView_Navigating;
        descriptionWebView.SetBinding(VisualElement.IsVisibleProperty, "Shift.ShiftDescriptionHtml");
        descriptionWebView.SetBinding(Microsoft.Maui.Controls.WebView.SourceProperty, "Shift.ShiftDetailsHtmlSource");
        descriptionGrid.Add(descriptionWebView, 0, 0);

        var descriptionLabel = new Label
        {
            FontSize = 12,
            Margin = new Thickness(10, 0),
            Style = Resource<Style>("CardViewLabel")
        };
        descriptionLabel.SetBinding(Label.FormattedTextProperty, "Shift.ShiftDescription");
        descriptionLabel.SetBinding(VisualElement.IsVisibleProperty, "Shift.ShiftDescriptionPlainText");
        descriptionGrid.Add(descriptionLabel, 0, 0);

        pageGrid.Add(descriptionGrid, 0, 3);

        // Actions
        var actionsLayout = new VerticalStackLayout
        {
            Padding = new Thickness(30, 0),
            Margin = new Thickness(0, 15, 0, 10)
        };

        var checkInButton = new Button
        {
            Style = Resource<Style>("BaseButton"),
            Margin = new Thickness(0, 0, 0, 20)
        };
        checkInButton.SetBinding(Button.TextProperty, "CheckInLabel");
        checkInButton.SetBinding(Button.CommandProperty, "CheckInCommand");
        checkInButton.SetBinding(VisualElement.IsVisibleProperty, "ShowCheckIn");
        checkInButton.SetBinding(VisualElement.IsEnabledProperty, "CheckInEnabled");
        actionsLayout.Children.Add(checkInButton);

        var checkOutButton = new Button
        {
            Style = Resource<Style>("BaseButton"),
            Margin = new Thickness(0, 0, 0, 20)
        };
        checkOutButton.SetBinding(Button.TextProperty, "CheckOutLabel");
        checkOutButton.SetBinding(Button.CommandProperty, "CheckOutCommand");
        checkOutButton.SetBinding(VisualElement.IsVisibleProperty, "ShowCheckOut");
        checkOutButton.SetBinding(VisualElement.IsEnabledProperty, "CheckOutEnabled");
        actionsLayout.Children.Add(checkOutButton);

        var cancelShiftButton = new Button
        {
            Style = Resource<Style>("ButtonTransparent"),
            Margin = new Thickness(0, 0, 0, 15)
        };
        cancelShiftButton.SetBinding(Button.TextProperty, "CancelShiftLabel");
        cancelShiftButton.SetBinding(VisualElement.IsVisibleProperty, "ShowCheckIn");
        cancelShiftButton.SetBinding(Button.CommandProperty, "CancelShiftCommand");
        actionsLayout.Children.Add(cancelShiftButton);

        pageGrid.Add(actionsLayout, 0, 4);

        var busyIndicator = new ActivityIndicator
        {
            HorizontalOptions = LayoutOptions.Fill,
            Color = Resource<Color>("Primary"),
            VerticalOptions = LayoutOptions.Center
        };
        busyIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "IsBusy");
        busyIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
        pageGrid.Add(busyIndicator, 0, 0);

        Content = pageGrid;
    }

    static IconTintColorBehavior CreateIconTintBehavior()
    {
        var behavior = new IconTintColorBehavior();
        // Tints icons black in the light theme and white in the dark theme.
        behavior.SetAppThemeColor(IconTintColorBehavior.TintColorProperty, Resource<Color>("Black"), Resource<Color>("White"));
        return behavior;
    }

    /// <summary>
    /// Reads an app-level resource and casts it, so the key must exist and hold a T.
    /// </summary>
    static T Resource<T>(string key) => (T)Application.Current!.Resources[key];
}
