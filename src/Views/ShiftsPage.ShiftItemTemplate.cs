/*
 * Builds in code the item template for the shifts list, where each item is a card showing the
 * shift's opportunity name, title, date and time, plus check-in, check-out and details buttons.
 * Text, visibility and enabled state bind to the item's own properties. Button commands bind to
 * the ShiftsViewModel found on an ancestor, and the item is passed as the command parameter.
 * Styles, colors and theme values come from FindResource, which searches the page's resources
 * before the application's.
 */
using CommunityToolkit.Maui.Behaviors;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using NorneLin.ViewModels;

namespace NorneLin.Views
{
    public partial class ShiftsPage : ContentPage
    {
        /// <summary>
        /// The factory runs once per displayed item, so every card gets its own views, and the
        /// relative binding paths resolve against that item's binding context.
        /// </summary>
        private DataTemplate CreateShiftItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var container = new StackLayout { Margin = new Thickness(0, 4) };

                var shadow = new Shadow { Offset = new Point(0, 0) };
                // Light and dark themes both map to the same LightGray resource. The radius is
                // bound so each item can set its own shadow size.
                shadow.SetAppTheme(Shadow.BrushProperty, FindResource("LightGray"), FindResource("LightGray"));
                shadow.SetBinding(Shadow.RadiusProperty, "Radius");
                shadow.Opacity = 0.9f;

                var card = new Border
                {
                    Style = FindResource("BorderCardView") as Style,
                    Margin = new Thickness(10),
                    Shadow = shadow
                };

                var content = new VerticalStackLayout { Padding = new Thickness(30, 20) };

                var eventNameLabel = new Label { Margin = new Thickness(0, 5, 0, 5) };
                eventNameLabel.SetBinding(Label.TextProperty, "Opportunity");
                eventNameLabel.SetBinding(VisualElement.IsVisibleProperty, "ShowEventName");
                eventNameLabel.Style = FindResource("ShiftEventDetailsHeaderLabel") as Style;
                content.Children.Add(eventNameLabel);

                var titleLabel = new Label { Margin = new Thickness(0, 5, 0, 0) };
                titleLabel.SetBinding(Label.TextProperty, "Title");
                titleLabel.Style = FindResource("ShiftDetailsHeaderLabel") as Style;
                content.Children.Add(titleLabel);

                // The date row gets 10 units of top spacing below the title, and the time row
                // follows with none. Each row hides itself through its own Show flag.
                content.Children.Add(CreateDetailRow("date", "ShowEventDate", "EventDate", new Thickness(0, 10, 0, 0)));
                content.Children.Add(CreateDetailRow("time", "ShowEventTime", "EventTime", new Thickness(0)));

                var buttons = new VerticalStackLayout { Margin = new Thickness(0, 15, 0, 0) };

                var checkInButton = new Button { Style = FindResource("BaseButton") as Style };
                checkInButton.SetBinding(Button.TextProperty, "CheckInLabel");
                // The command comes from the view model, while the label, visibility and enabled
                // state come from the item.
                BindCommand(checkInButton, "CheckInCommand");
                checkInButton.Margin = new Thickness(0, 10, 0, 0);
                checkInButton.Padding = new Thickness(25, 0);
                checkInButton.SetBinding(VisualElement.IsVisibleProperty, "ShowCheckIn");
                checkInButton.SetBinding(VisualElement.IsEnabledProperty, "CheckInEnabled");
                buttons.Children.Add(checkInButton);

                var checkOutButton = new Button { Style = FindResource("BaseButton") as Style };
                checkOutButton.SetBinding(Button.TextProperty, "CheckOutLabel");
                BindCommand(checkOutButton, "CheckOutCommand");
                checkOutButton.Margin = new Thickness(0, 10, 0, 0);
                checkOutButton.Padding = new Thickness(25, 0);
                checkOutButton.SetBinding(VisualElement.IsVisibleProperty, "ShowCheckOut");
                checkOutButton.SetBinding(VisualElement.IsEnabledProperty, "CheckOutEnabled");
                buttons.Children.Add(checkOutButton);

                var viewButton = new Button
                {
                    Style = FindResource("ButtonOutline") as Style,
                    Margin = new Thickness(0, 10, 0, 10)
                };
                viewButton.SetBinding(Button.TextProperty, "ViewLabel");
                BindCommand(viewButton, "GoToDetailsCommand");
                buttons.Children.Add(viewButton);

                content.Children.Add(buttons);
                card.Content = content;
                container.Children.Add(card);
                return container;
            });
        }

        /// <summary>
        /// Builds one horizontal icon-and-label row. Because visiblePath is bound on the row
        /// itself, the icon and text show or hide together.
        /// </summary>
        private StackLayout CreateDetailRow(string icon, string visiblePath, string textPath, Thickness margin)
        {
            var row = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Margin = margin
            };
            row.SetBinding(VisualElement.IsVisibleProperty, visiblePath);

            var image = new Image
            {
                Source = ImageSource.FromFile(icon),
                Style = FindResource("ShiftDetailIcon") as Style
            };
            var tint = new IconTintColorBehavior();
            // Tints the icon with the Black resource in the light theme and the White resource in
            // the dark theme.
            tint.SetAppTheme(IconTintColorBehavior.TintColorProperty, FindResource("Black"), FindResource("White"));
            image.Behaviors.Add(tint);
            row.Children.Add(image);

            var label = new Label { Margin = new Thickness(7, 5, 0, 0) };
            label.SetBinding(Label.TextProperty, textPath);
            label.Style = FindResource("ShiftDetailsLabel") as Style;
            row.Children.Add(label);

            return row;
        }

        /// <summary>
        /// Binds the command to a property on the nearest ancestor whose binding context is a
        /// ShiftsViewModel, not on the item. This lets one set of commands serve every card.
        /// </summary>
        private static void BindCommand(Button button, string commandPath)
        {
            var source = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(ShiftsViewModel));
            button.SetBinding(Button.CommandProperty, new Binding(commandPath, source: source));
            // The "." path binds to the whole binding context, which is the shift item, so the
            // shared command receives the card that was tapped.
            button.SetBinding(Button.CommandParameterProperty, ".");
        }

        /// <summary>
        /// A key found in neither dictionary yields null. The callers' "as Style" casts then leave
        /// the style null.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources.TryGetValue(key, out object value))
                return value;
            // Application.Current is checked for null before its resources are read.
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
