/*
 * Declares a MAUI WebView subclass that adds no members of its own.
 */
using Microsoft.Maui.Controls;

namespace NorneLin.Controls
{
    public class ContentSizedWebView : WebView
    {
    }
}
