/*
 * Runs the ContentSizeObserverBridge initializer script each time Android reports that a page
 * finished loading, after the base MAUI client's own handling.
 */
using Android.Runtime;
using Android.Webkit;
using Microsoft.Maui.Platform;

namespace NorneLin.Handlers;
public class ContentSizedWebViewClient : MauiWebViewClient
{
    public ContentSizedWebViewClient(ContentSizedWebViewHandler handler) : base(handler)
	{
	}

    public override void OnPageFinished(Android.Webkit.WebView view, string url)
    {
        base.OnPageFinished(view, url);

		view.EvaluateJavascript(ContentSizeObserverBridge.InitializerScript, null);
    }
}
