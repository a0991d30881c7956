// Stand-in for CommunityToolkit.Maui's toast (the package is not served here). Show hands the
// toast to the host (the device stand-in), which prints it.
using CommunityToolkit.Maui.Core;

namespace CommunityToolkit.Maui.Core
{
    public enum ToastDuration
    {
        Short,
        Long
    }
}

namespace CommunityToolkit.Maui.Alerts
{
    public class Toast
    {
        public static event Action<Toast>? Shown;

        public string Text { get; private init; } = "";

        public ToastDuration Duration { get; private init; }

        public double TextSize { get; private init; }

        public static Toast Make(string message, ToastDuration duration = ToastDuration.Short, double textSize = 14) =>
            new() { Text = message, Duration = duration, TextSize = textSize };

        public Task Show(CancellationToken token = default)
        {
            Shown?.Invoke(this);
            return Task.CompletedTask;
        }
    }
}
