// Device stand-in: starts the app through its own MauiProgram.CreateMauiApp(), creates the window as
// a platform does, prints the page (or the open popup and alert) as text and carries out commands.
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Views;
using HtmlAgilityPack;
using Maui.NullableDateTimePicker;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls.Internals;
using NorneLin.ViewModels;

namespace NorneLin.Device;

public sealed class DeviceHost : IDisposable
{
    static readonly Dictionary<string, string> Tabs = new(StringComparer.OrdinalIgnoreCase)
    {
        ["Home"] = "//HomePage",
        ["Profile"] = "//ProfilePage",
        ["Logout"] = "//Logout"
    };

    readonly MainThread main = new();
    readonly Action<string> output;
    readonly MauiContext context;
    readonly List<Popup> popups = [];
    readonly ConditionalWeakTable<object, View> itemViews = [];
    readonly ActivityListener requests;
    int requestsInFlight;
    (AlertArguments Arguments, TaskCompletionSource<bool> Answer)? alert;

    public DeviceHost(string preferencesFile, Action<string> output)
    {
        this.output = output;
        Essentials.Install(preferencesFile, output);
        Popup.Opened += OnPopupOpened;
        Popup.Closed += OnPopupClosed;
        Toast.Shown += OnToastShown;
        // Every call the app makes to the server is an HttpClient request: count those in flight.
        requests = new ActivityListener
        {
            ShouldListenTo = source => source.Name == "System.Net.Http",
            Sample = (ref ActivityCreationOptions<ActivityContext> _) => ActivitySamplingResult.AllData,
            ActivityStarted = _ => Interlocked.Increment(ref requestsInFlight),
            ActivityStopped = _ => Interlocked.Decrement(ref requestsInFlight)
        };
        ActivitySource.AddActivityListener(requests);

        MauiApp = MauiProgram.CreateMauiApp();
        context = new MauiContext(new DeviceServices(MauiApp.Services, DisplayAlert));
        var app = (IApplication)MauiApp.Services.GetRequiredService<IApplication>();
        Window = (Window)app.CreateWindow(new ActivationState(context));
        var windowHandler = new WindowHandler();
        windowHandler.SetMauiContext(context);
        Window.Handler = windowHandler;
        ((IWindow)Window).Created();
        ((IWindow)Window).Activated();
        Settle();
    }

    public MauiApp MauiApp { get; }

    public Window Window { get; }

    public Shell Shell => (Shell)Window.Page!;

    public Page Page => Shell.CurrentPage ?? (Page)((IShellContentController)Shell.CurrentItem.CurrentItem.CurrentItem).GetOrCreateContent();

    public Popup? Popup => popups.LastOrDefault();

    public AlertArguments? Alert => alert?.Arguments;

    public void Dispose()
    {
        Popup.Opened -= OnPopupOpened;
        Popup.Closed -= OnPopupClosed;
        Toast.Shown -= OnToastShown;
        requests.Dispose();
    }

    void OnPopupOpened(Popup popup) => popups.Add(popup);

    void OnPopupClosed(Popup popup) => popups.Remove(popup);

    void OnToastShown(Toast toast) => output("TOAST: " + toast.Text);

    Task<bool> DisplayAlert(Page page, AlertArguments arguments)
    {
        var answer = new TaskCompletionSource<bool>();
        alert = (arguments, answer);
        return answer.Task;
    }

    /// <summary>Runs the app's queued work until nothing is left to do and no request is out.</summary>
    public void Settle()
    {
        var deadline = DateTime.UtcNow.AddSeconds(30);
        while (DateTime.UtcNow < deadline)
        {
            main.Pump(TimeSpan.FromMilliseconds(20));
            GiveHandlers();
            var quiet = DateTime.UtcNow - main.LastWork > TimeSpan.FromMilliseconds(150)
                && Volatile.Read(ref requestsInFlight) == 0 && !main.HasPendingTimers;
            if (quiet && (alert != null || Popup != null || Page.BindingContext is not BaseViewModel { IsBusy: true }))
            {
                return;
            }
        }
    }

    /// <summary>The shell and the page on show get handlers, as on a phone, so alerts reach them.</summary>
    void GiveHandlers()
    {
        foreach (var view in new VisualElement[] { Shell, Page })
        {
            if (view.Handler == null)
            {
                var handler = new PageHandler();
                handler.SetMauiContext(context);
                view.Handler = handler;
            }
        }
    }

    public void Run(string command)
    {
        var parts = command.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        var verb = parts.Length > 0 ? parts[0].ToLowerInvariant() : "";
        var rest = parts.Length > 1 ? parts[1].Trim() : "";
        main.Dispatch(() =>
        {
            switch (verb)
            {
                case "tap": Tap(rest); break;
                case "type": Type(rest); break;
                case "date": Date(rest); break;
                case "refresh": Find<RefreshView>(Surface).IsRefreshing = true; break;
                case "back": Back(); break;
                case "tab": Shell.GoToAsync(Tabs.TryGetValue(rest, out var route) ? route : throw new ArgumentException($"No tab '{rest}'.")); break;
                case "network": ((ConnectivityStandIn)Connectivity.Current).NetworkAccess = rest == "off" ? NetworkAccess.None : NetworkAccess.Internet; break;
                case "outside": Outside(Popup ?? throw new InvalidOperationException("No popup is open.")); break;
                default: throw new ArgumentException("Commands: tap TEXT [ITEM], type FIELD TEXT, date FIELD yyyy-mm-dd|clear, refresh, back, tab Home|Profile|Logout, network off|on, outside, quit");
            }
        });
        main.Pump(TimeSpan.Zero);
        Settle();
    }

    /// <summary>What a tap reaches: the open popup, else the page.</summary>
    Element Surface => (Element?)Popup ?? Page;

    void Tap(string target)
    {
        if (alert is { } open)
        {
            var accept = string.Equals(target, open.Arguments.Accept, StringComparison.OrdinalIgnoreCase);
            if (!accept && !string.Equals(target, open.Arguments.Cancel, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException($"The alert has no button '{target}'.");
            }
            Answer(accept);
            return;
        }

        // "tap View Details 2" taps the button in the second list item.
        var words = target.Split(' ');
        Element scope = Surface;
        if (words.Length > 1 && int.TryParse(words[^1], out var item))
        {
            target = string.Join(' ', words[..^1]);
            scope = Items(Find<ItemsView>(Surface)).ElementAtOrDefault(item - 1) ?? throw new ArgumentException($"No item {item}.");
        }

        var element = Visible(scope).FirstOrDefault(e => e switch
        {
            Button b => string.Equals(b.Text, target, StringComparison.OrdinalIgnoreCase),
            Image i => Tapped(i) != null && string.Equals(FileName(i), target, StringComparison.OrdinalIgnoreCase),
            _ => false
        }) ?? throw new ArgumentException($"Nothing to tap named '{target}'.");

        if (element is Button button)
        {
            // A disabled button throws here, whereas MAUI simply ignores a tap on it.
            if (!button.IsEnabled)
            {
                throw new InvalidOperationException($"'{target}' is disabled.");
            }
            ((IButtonController)button).SendClicked();
        }
        else
        {
            TapImage((Image)element);
        }
    }

    void Type(string rest)
    {
        var parts = rest.Split(' ', 2);
        var field = Visible(Surface).FirstOrDefault(e => e is InputView input && Matches(input, parts[0])) as InputView
            ?? throw new ArgumentException($"No field '{parts[0]}'.");
        field.Text = parts.Length > 1 ? parts[1] : "";
    }

    void Date(string rest)
    {
        var value = rest.Split(' ').Last();
        Find<NullableDateTimePicker>(Surface).NullableDateTime = value == "clear" ? null : DateTime.Parse(value);
    }

    void Back()
    {
        if (alert != null)
        {
            Answer(false);
            return;
        }
        if (Popup != null)
        {
            Outside(Popup);
            return;
        }
        var arrow = Visible(Page).OfType<Image>().FirstOrDefault(i => FileName(i) == "back_arrow" && Tapped(i) != null);
        if (arrow != null)
        {
            TapImage(arrow);
        }
        else if (Shell.Navigation.NavigationStack.Count > 1 || Shell.Navigation.ModalStack.Count > 0)
        {
            Shell.GoToAsync("..");
        }
        else
        {
            throw new InvalidOperationException("Nothing to go back to.");
        }
    }

    void Answer(bool accept)
    {
        var answer = alert!.Value.Answer;
        alert = null;
        answer.SetResult(accept);
    }

    /// <summary>
    /// Any open popup closes here; the toolkit's popup can refuse an outside tap through
    /// CanBeDismissedByTappingOutsideOfPopup.
    /// </summary>
    static void Outside(Popup popup) => popup.CloseAsync(popup.ResultWhenUserTapsOutsideOfPopup);

    static void TapImage(Image image)
    {
        var tap = Tapped(image)!;
        // Only the recognizer's Command runs, with its CommandParameter; MAUI also raises the
        // recognizer's Tapped event on a real tap, and this host never raises it, so handlers on
        // Tapped do not run.
        tap.Command?.Execute(tap.CommandParameter);
    }

    T Find<T>(Element scope) where T : Element =>
        Visible(scope).OfType<T>().FirstOrDefault() ?? throw new InvalidOperationException($"No {typeof(T).Name} on this screen.");

    static TapGestureRecognizer? Tapped(View view) => view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();

    static string? FileName(Image image) => (image.Source as FileImageSource)?.File;

    bool Matches(InputView input, string field) =>
        string.Equals(Name(input), field, StringComparison.OrdinalIgnoreCase)
        || input.Placeholder?.Contains(field, StringComparison.OrdinalIgnoreCase) == true;

    /// <summary>The x:Name of a field, read from the page or popup that declares it.</summary>
    string? Name(Element element) =>
        new object[] { Page, Popup! }.Where(o => o != null)
            .SelectMany(o => o.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .Where(f => f.GetValue(o) == element).Select(f => f.Name))
            .FirstOrDefault();

    /// <summary>The visible elements under scope, list items included, in the order they are laid out.</summary>
    IEnumerable<Element> Visible(Element scope)
    {
        if (scope is VisualElement { IsVisible: false })
        {
            yield break;
        }
        yield return scope;
        IEnumerable<Element> children = scope is ItemsView items
            ? (Items(items).Any() ? Items(items) : items.EmptyView is View empty ? [empty] : [])
            : ((IVisualTreeElement)scope).GetVisualChildren().OfType<Element>();
        foreach (var child in children.SelectMany(Visible))
        {
            yield return child;
        }
    }

    /// <summary>One view per item, made from the list's template as the list would make it.</summary>
    List<View> Items(ItemsView list) =>
        (list.ItemsSource?.Cast<object>() ?? []).Select(item => itemViews.GetValue(item, _ =>
        {
            // Each item's view is made once and kept while the item object lives, unlike a
            // CollectionView, which creates views only for visible items and reuses them as the
            // list scrolls.
            var view = (View)list.ItemTemplate.CreateContent();
            view.BindingContext = item;
            view.Parent = list;
            return view;
        })).ToList();

    /// <summary>The screen as text: the page or popup, then any alert, then the tabs.</summary>
    public string Screen()
    {
        var text = new StringBuilder();
        text.AppendLine(Popup != null ? $"=== popup over {Page.GetType().Name} ===" : $"=== {Page.GetType().Name} ===");
        Render(Surface, text, "");
        if (alert is { } open)
        {
            text.AppendLine($"!!! ALERT: {open.Arguments.Title}");
            text.AppendLine(open.Arguments.Message);
            text.AppendLine(string.Join(" ", new[] { open.Arguments.Accept, open.Arguments.Cancel }.Where(b => b != null).Select(b => $"[{b}]")));
        }
        if (Popup == null && Shell.CurrentItem is TabBar && Shell.GetTabBarIsVisible(Page) && !Shell.Navigation.ModalStack.Contains(Page))
        {
            text.AppendLine("--- tabs: Home | Profile | Logout");
        }
        return text.ToString().TrimEnd();
    }

    void Render(Element element, StringBuilder text, string indent)
    {
        if (element is VisualElement { IsVisible: false })
        {
            return;
        }
        string? line = element switch
        {
            Label label => label.FormattedText?.ToString() is { Length: > 0 } formatted ? formatted : label.Text,
            Button button => $"[{button.Text}]" + (button.IsEnabled ? "" : " (disabled)"),
            InputView input => $"<{Name(input) ?? input.Placeholder}: {input.Text}>",
            NullableDateTimePicker picker => $"<date: {picker.NullableDateTime?.ToString(picker.Format)}>",
            Image image when Tapped(image) != null => $"[{FileName(image)}]",
            Image { Source: UriImageSource uri } => $"(image {uri.Uri})",
            ActivityIndicator { IsRunning: true } => "Loading...",
            WebView { Source: HtmlWebViewSource html } => WebText(html.Html),
            _ => null
        };
        if (!string.IsNullOrWhiteSpace(line) && !text.ToString().EndsWith(indent + line + Environment.NewLine))
        {
            text.AppendLine(indent + line.Trim());
        }
        if (element is ItemsView list)
        {
            var items = Items(list);
            if (items.Count == 0 && list.EmptyView is View empty)
            {
                Render(empty, text, indent);
            }
            for (var i = 0; i < items.Count; i++)
            {
                text.AppendLine($"{indent}{i + 1}.");
                Render(items[i], text, indent + "   ");
            }
            return;
        }
        foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>())
        {
            Render(child, text, indent);
        }
    }

    static string WebText(string? html)
    {
        if (string.IsNullOrEmpty(html))
        {
            return "";
        }
        var document = new HtmlDocument();
        document.LoadHtml(html);
        var body = document.DocumentNode.SelectSingleNode("//body") ?? document.DocumentNode;
        return string.Join(" ", body.DescendantsAndSelf().OfType<HtmlTextNode>().Select(t => HtmlEntity.DeEntitize(t.Text).Trim()).Where(t => t != ""));
    }
}
