// Stand-in for CommunityToolkit.Maui's start-up and keyboard helpers (the package is not served here).
namespace CommunityToolkit.Maui
{
    public static class AppBuilderExtensions
    {
        /// <summary>The stand-ins need no services or handlers of their own.</summary>
        public static MauiAppBuilder UseMauiCommunityToolkit(this MauiAppBuilder builder) => builder;
    }
}

namespace CommunityToolkit.Maui.Core.Platform
{
    public static class KeyboardExtensions
    {
        /// <summary>The keyboard belongs to the focused field, so hiding it takes the focus away.</summary>
        public static Task<bool> HideKeyboardAsync(this VisualElement view, CancellationToken token)
        {
            var wasFocused = view.IsFocused;
            view.Unfocus();
            return Task.FromResult(wasFocused);
        }
    }
}
