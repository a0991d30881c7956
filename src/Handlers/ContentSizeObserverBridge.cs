using Android.Webkit;
using Java.Interop;

namespace NorneLin.Handlers;

/// <summary>
/// Receives the page's content height from the script and makes it the web view's HeightRequest.
/// </summary>
public class ContentSizeObserverBridge : Java.Lang.Object
{
	public const string Name = "contentSizeObserver";

	/// <summary>
	/// Reports the body's height now and whenever it changes.
	/// </summary>
	public const string InitializerScript =
		"(function(){if(window.__contentSizeObserved)return;window.__contentSizeObserved=true;" +
		"function report(){" + Name + ".onContentHeight(document.body.scrollHeight);}" +
		"new ResizeObserver(report).observe(document.body);report();})();";

	private readonly WeakReference<ContentSizedWebViewHandler> handler;

	public ContentSizeObserverBridge(ContentSizedWebViewHandler handler)
	{
		this.handler = new WeakReference<ContentSizedWebViewHandler>(handler);
	}

	[JavascriptInterface]
	[Export("onContentHeight")]
	public void OnContentHeight(double height)
	{
		if (handler.TryGetTarget(out var target) && target.VirtualView is View view)
		{
			view.Dispatcher.Dispatch(() => view.HeightRequest = height);
		}
	}
}
