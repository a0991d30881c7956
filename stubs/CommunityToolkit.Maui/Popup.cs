// Stand-in for CommunityToolkit.Maui's popups (the package is not served here). A popup is shown
// by the host (the device stand-in) and closes with a result that ShowPopupAsync hands back.
namespace CommunityToolkit.Maui.Views;

public class Popup : ContentView
{
    TaskCompletionSource<object?>? closed;

    /// <summary>Raised when a page shows a popup, and when it closes; the host draws it meanwhile.</summary>
    public static event Action<Popup>? Opened;
    public static event Action<Popup>? Closed;

    public Size Size { get; set; }

    public object? ResultWhenUserTapsOutsideOfPopup { get; set; }

    public new Microsoft.Maui.Primitives.LayoutAlignment VerticalOptions { get; set; }

    public new Microsoft.Maui.Primitives.LayoutAlignment HorizontalOptions { get; set; }

    internal Task<object?> Open()
    {
        closed = new TaskCompletionSource<object?>(TaskCreationOptions.RunContinuationsAsynchronously);
        Opened?.Invoke(this);
        return closed.Task;
    }

    public Task CloseAsync(object? result = null, CancellationToken token = default)
    {
        var open = closed;
        closed = null;
        if (open != null)
        {
            Closed?.Invoke(this);
            open.TrySetResult(result);
        }
        return Task.CompletedTask;
    }
}

public static class PopupExtensions
{
    public static Task<object?> ShowPopupAsync(this Page page, Popup popup, CancellationToken token = default) => popup.Open();
}
