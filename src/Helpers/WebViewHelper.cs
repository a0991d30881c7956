/*
 * Builds and sanitizes HTML for display in web views. CleanHtmlContent strips a leading line
 * break, link targets, div styling and link elements from server text. GetContentWrapper and
 * GetHtmlWrapper wrap content in a sized div and in a full page whose colors follow the device
 * theme. Each removal pass re-parses the string with HtmlAgilityPack and returns the document's
 * outer HTML, so the passes can run in any order.
 */
using HtmlAgilityPack;
using System;
using Microsoft.Maui.ApplicationModel;

namespace NorneLin.Helpers
{
    public static class WebViewHelper
    {
        public static string GetContentWrapper(string content)
        {
            // Text is one point larger on Android; word-wrap lets long words break instead of
            // widening the view.
            int fontSize = HelperFunctions.IsAndroid ? 11 : 10;

            return $"<div style=\"word-wrap:break-word;font-size:{fontSize}pt;\">{content}</div>";
        }

        public static string GetHtmlWrapper(string html)
        {
            string LinkNode = "<link href=\"https://fonts.googleapis.com/css2?family=Montserrat:ital,wght@0,100..900;1,100..900&display=swap\" rel=\"stylesheet\">";
            // The viewport meta pins the scale at 1.0 and turns off user zoom, and the head also
            // loads a remote web-font stylesheet for the body font.
            string content = $"<head><meta name='viewport' content='width=device-width; initial-scale=1.0; maximum-scale=1.0; user-scalable=0;'/>{LinkNode}</head>";

            return $"<html>{content}<body style=\"background-color:{BackgroundColor};color:{TextColor};margin:0;padding:0;font-family:Montserrat;\">{html}</body></html>";
        }

        /// <summary>
        /// The dark theme gets a dark grey background, while light and unspecified themes get
        /// white.
        /// </summary>
        private static string BackgroundColor => AppInfo.RequestedTheme == AppTheme.Dark ? "#212121" : "#ffffff";

        /// <summary>
        /// Only an explicit dark theme gets light text, matching the background.
        /// </summary>
        private static string TextColor => AppInfo.RequestedTheme == AppTheme.Dark ? "#ffffff" : "#212121";

        public static string CleanHtmlContent(string content)
        {
            // Null or empty input returns an empty string before any parsing.
            if (string.IsNullOrEmpty(content))
            {
                return string.Empty;
            }

            // Only one leading break is removed, in any of three spellings and ignoring case, so
            // "<BR><br>x" becomes "<br>x".
            if (content.StartsWith("<br />", StringComparison.OrdinalIgnoreCase))
            {
                content = content[6..];
            }
            else if (content.StartsWith("<br/>", StringComparison.OrdinalIgnoreCase))
            {
                content = content[5..];
            }
            else if (content.StartsWith("<br>", StringComparison.OrdinalIgnoreCase))
            {
                content = content[4..];
            }

            // Only the exact double-quoted attribute text is removed, so links stop asking to open
            // a new window.
            content = content.Replace("target=\"_blank\"", "");

            content = RemoveStylesFromDiv(content);
            content = RemoveClassesFromDiv(content);
            content = RemoveLinkNodes(content);

            // Only CRLF pairs become breaks; a lone "\n" stays as it is.
            return content.Replace("\r\n", "<br />");
        }

        private static string RemoveStylesFromDiv(string content)
        {
            HtmlDocument document = new HtmlDocument();
            document.LoadHtml(content);

            // SelectNodes returns null when nothing matches, hence the check; only div elements
            // lose their style attribute.
            HtmlNodeCollection divNodes = document.DocumentNode.SelectNodes("//div");

            if (divNodes != null)
            {
                foreach (HtmlNode divNode in divNodes)
                {
                    divNode.Attributes.Remove("style");
                }
            }

            return document.DocumentNode.OuterHtml;
        }

        private static string RemoveClassesFromDiv(string content)
        {
            HtmlDocument document = new HtmlDocument();
            document.LoadHtml(content);

            HtmlNodeCollection divNodes = document.DocumentNode.SelectNodes("//div");

            if (divNodes != null)
            {
                foreach (HtmlNode divNode in divNodes)
                {
                    divNode.Attributes.Remove("class");
                }
            }

            return document.DocumentNode.OuterHtml;
        }

        private static string RemoveLinkNodes(string html)
        {
            var document = new HtmlDocument();
            document.LoadHtml(html);

            // Every link element anywhere in the fragment is removed, so content can't pull in
            // outside stylesheets.
            HtmlNodeCollection linkNodes = document.DocumentNode.SelectNodes("//link");

            if (linkNodes != null)
            {
                foreach (HtmlNode linkNode in linkNodes)
                {
                    linkNode.Remove();
                }
            }

            return document.DocumentNode.OuterHtml;
        }
    }
}
