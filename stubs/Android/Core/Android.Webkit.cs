// Stand-in for the Android platform: Android.Webkit and Android.Print. Nothing is rendered or fetched:
// the web view records the URL or HTML it was given and tells its clients the page loaded.
using System;
using System.IO;
using System.Text.RegularExpressions;
using Android.Content;
using Android.StandIn;
using Android.Util;

namespace Android.Webkit
{
    public enum ClientError { Unknown = -1, HostLookup = -2, Connect = -6, Timeout = -8 }
    public enum MixedContentHandling { AlwaysAllow = 0, NeverAllow = 1, CompatibilityMode = 2 }

    public interface IWebResourceRequest
    {
        Android.Net.Uri Url { get; }
        string Method { get; }
        bool IsForMainFrame { get; }
    }

    public class WebResourceError : Java.Lang.Object
    {
        public ClientError ErrorCode { get; set; }
        public Java.Lang.ICharSequence DescriptionFormatted { get; set; }
    }

    public class WebResourceResponse : Java.Lang.Object
    {
        public int StatusCode { get; set; }
        public string ReasonPhrase { get; set; }
    }

    public class WebSettings : Java.Lang.Object
    {
        public bool AllowContentAccess { get; set; }
        public bool AllowFileAccess { get; set; }
        public bool AllowFileAccessFromFileURLs { get; set; }
        public bool AllowUniversalAccessFromFileURLs { get; set; }
        public bool BuiltInZoomControls { get; set; }
        public bool DisplayZoomControls { get; set; }
        public string DefaultTextEncodingName { get; set; }
        public bool DomStorageEnabled { get; set; }
        public bool JavaScriptEnabled { get; set; }
        public bool LoadsImagesAutomatically { get; set; }
        public bool LoadWithOverviewMode { get; set; }
        public bool UseWideViewPort { get; set; }
        public bool MediaPlaybackRequiresUserGesture { get; set; }
        public MixedContentHandling MixedContentMode { get; set; }
        public PluginState Plugins { get; private set; }
        public void SetPluginState(PluginState state) => Plugins = state;
        /// <summary>
        /// Ignored here; Android records whether zoom is supported.
        /// </summary>
        public void SetSupportZoom(bool support) { }

        public sealed class PluginState : Java.Lang.Object
        {
            PluginState() { }
            public static readonly PluginState On = new PluginState();
            public static readonly PluginState OnDemand = new PluginState();
            public static readonly PluginState Off = new PluginState();
        }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public virtual void OnPageStarted(WebView view, string url, Android.Graphics.Bitmap favicon) { }
        public virtual void OnPageFinished(WebView view, string url) { }
        public virtual void OnLoadResource(WebView view, string url) { }
        public virtual void OnReceivedError(WebView view, [Android.Runtime.GeneratedEnum] ClientError errorCode, string description, string failingUrl) { }
        public virtual void OnReceivedError(WebView view, IWebResourceRequest request, WebResourceError error) { }
        public virtual void OnReceivedHttpError(WebView view, IWebResourceRequest request, WebResourceResponse errorResponse) { }
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;
        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request) => false;
    }

    public class WebChromeClient : Java.Lang.Object
    {
        public virtual void OnProgressChanged(WebView view, int newProgress) { }
    }

    /// <summary>Keeps the URL or HTML it was given; a load tells the clients it started, progressed and finished.</summary>
    public class WebView : Android.Widget.FrameLayout
    {
        WebViewClient client;
        WebChromeClient chromeClient;

        public WebView(Context context) : base(context) { }
        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public WebView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public WebSettings Settings { get; } = new WebSettings();
        public string Url { get; private set; }
        public string Html { get; private set; }
        public int Progress { get; private set; }
        public string Title
        {
            get
            {
                // The title is cut from the given HTML's title tag, with the URL as the fallback,
                // while Android takes it from the rendered document.
                var m = Regex.Match(Html ?? string.Empty, "<title>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
                return m.Success ? m.Groups[1].Value.Trim() : Url;
            }
        }

        public void SetWebViewClient(WebViewClient client) => this.client = client;
        public void SetWebChromeClient(WebChromeClient client) => chromeClient = client;

        public void LoadUrl(string url)
        {
            const string assetPrefix = "file:///android_asset/";
            Url = url;
            Html = url != null && url.StartsWith(assetPrefix) && File.Exists(Path.Combine(AppContext.BaseDirectory, "Assets", url.Substring(assetPrefix.Length)))
                ? File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets", url.Substring(assetPrefix.Length)))
                : null;
            Loaded();
        }

        public void LoadData(string data, string mimeType, string encoding) => LoadDataWithBaseURL(null, data, mimeType, encoding, null);

        public void LoadDataWithBaseURL(string baseUrl, string data, string mimeType, string encoding, string historyUrl)
        {
            Url = baseUrl ?? "about:blank";
            Html = data;
            Loaded();
        }

        void Loaded()
        {
            var url = Url;
            Progress = 0;
            // No error callback is ever raised here, unlike Android on a failed load.
            Host.Post(() =>
            {
                if (Url != url) { return; }
                client?.OnPageStarted(this, url, null);
                Progress = 100;
                chromeClient?.OnProgressChanged(this, 100);
                client?.OnPageFinished(this, url);
            });
        }

        public void Reload() { if (Url != null) { Loaded(); } }
        public void StopLoading() { }
        public void OnPause() { }
        public void OnResume() { }
        /// <summary>
        /// No history is kept, so going back is never possible here, unlike Android.
        /// </summary>
        public bool CanGoBack() => false;
        public void GoBack() { }
        public void ClearCache(bool includeDiskFiles) { }
        public void Destroy() { }

        public Android.Print.PrintDocumentAdapter CreatePrintDocumentAdapter(string documentName) =>
            new Android.Print.PrintDocumentAdapter(documentName, Html);
    }

    public class CookieManager : Java.Lang.Object
    {
        public static CookieManager Instance { get; } = new CookieManager();
        /// <summary>
        /// Cookies are neither stored nor removed in this stub.
        /// </summary>
        public void RemoveAllCookie() { }
        public void RemoveAllCookies(Java.Lang.Object callback) { }
        public void RemoveSessionCookie() { }
        public void Flush() { }
        public void SetAcceptCookie(bool accept) { }
    }
}

namespace Android.Print
{
    /// <summary>What a print job prints: the web page's HTML.</summary>
    public class PrintDocumentAdapter : Java.Lang.Object
    {
        public PrintDocumentAdapter(string documentName, string html)
        {
            DocumentName = documentName;
            Html = html;
        }

        public string DocumentName { get; }
        public string Html { get; }
    }
}
