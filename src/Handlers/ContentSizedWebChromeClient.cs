/*
 * Runs the ContentSizeObserverBridge initializer script in an Android WebView once page load
 * progress reaches 100, after the base MAUI chrome client has handled the progress update.
 */
using Android.Webkit;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;

namespace NorneLin.Handlers;
public class ContentSizedWebChromeClient : MauiWebChromeClient
{
	public ContentSizedWebChromeClient(IWebViewHandler handler) : base(handler)
	{
	}

	public override void OnProgressChanged(Android.Webkit.WebView? view, int newProgress)
	{
		base.OnProgressChanged(view, newProgress);

		// A null view is skipped, and the null callback discards whatever the script returns.
		if (newProgress == 100 && view is not null)
		{
			view.EvaluateJavascript(ContentSizeObserverBridge.InitializerScript, null);
		}
	}
}
