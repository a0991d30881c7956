using Microsoft.Maui.Handlers;

namespace NorneLin.Handlers;

/// <summary>
/// Gives the Android web view the clients that inject ContentSizeObserverBridge's script, so the
/// view grows to the height of its page.
/// </summary>
public class ContentSizedWebViewHandler : WebViewHandler
{
	protected override void ConnectHandler(Android.Webkit.WebView platformView)
	{
		base.ConnectHandler(platformView);

		platformView.SetWebViewClient(new ContentSizedWebViewClient(this));
		platformView.SetWebChromeClient(new ContentSizedWebChromeClient(this));
		platformView.AddJavascriptInterface(new ContentSizeObserverBridge(this), ContentSizeObserverBridge.Name);
	}
}
