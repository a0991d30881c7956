// Stand-in for CommunityToolkit.Maui's behaviors (the package is not served here).
using System.Reflection;
using System.Windows.Input;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Views")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/dotnet/2022/maui/toolkit", "CommunityToolkit.Maui.Behaviors")]

namespace CommunityToolkit.Maui.Behaviors
{
    /// <summary>Holds the tint colour of an icon; with no renderer here, nothing is painted.</summary>
    public class IconTintColorBehavior : Behavior<View>
    {
        public static readonly BindableProperty TintColorProperty =
            BindableProperty.Create(nameof(TintColor), typeof(Color), typeof(IconTintColorBehavior));

        public Color? TintColor
        {
            get => (Color?)GetValue(TintColorProperty);
            set => SetValue(TintColorProperty, value);
        }
    }

    /// <summary>Runs Command whenever the attached element raises the event named EventName.</summary>
    public class EventToCommandBehavior : Behavior<VisualElement>
    {
        public static readonly BindableProperty EventNameProperty =
            BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior));

        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior));

        EventInfo? eventInfo;
        Delegate? handler;

        public string? EventName
        {
            get => (string?)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand? Command
        {
            get => (ICommand?)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        protected override void OnAttachedTo(VisualElement bindable)
        {
            base.OnAttachedTo(bindable);
            // The command binding reads the element's binding context, as a child would.
            SetBinding(BindingContextProperty, new Binding(nameof(BindingContext), source: bindable));
            eventInfo = bindable.GetType().GetRuntimeEvent(EventName ?? "")
                ?? throw new ArgumentException($"{bindable.GetType().Name} has no event '{EventName}'.");
            handler = GetType().GetMethod(nameof(OnEvent), BindingFlags.NonPublic | BindingFlags.Instance)!
                .CreateDelegate(eventInfo.EventHandlerType!, this);
            eventInfo.AddEventHandler(bindable, handler);
        }

        protected override void OnDetachingFrom(VisualElement bindable)
        {
            eventInfo?.RemoveEventHandler(bindable, handler);
            RemoveBinding(BindingContextProperty);
            base.OnDetachingFrom(bindable);
        }

        void OnEvent(object? sender, EventArgs e)
        {
            // Always passes null as the parameter; the toolkit's behavior also offers
            // CommandParameter and an EventArgsConverter, which are absent here.
            if (Command?.CanExecute(null) == true)
            {
                Command.Execute(null);
            }
        }
    }
}
