// Stand-in for Microsoft.Web.WebView2 (WinForms + Core), whose runtime is Edge's and runs on Windows only:
// the members the plug-in calls, handed on to headless Debian Chromium through PuppeteerSharp.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using PuppeteerSharp;

namespace Microsoft.Web.WebView2.WinForms
{
    public class WebView2 : Control
    {
        private IBrowser browser;

        public CoreWebView2 CoreWebView2 { get; private set; }

        public async Task EnsureCoreWebView2Async()
        {
            if (CoreWebView2 != null)
            {
                return;
            }
            // Launches headless Chromium from /usr/bin/chromium through PuppeteerSharp, so the
            // control draws nothing, unlike WebView2, which shows the page inside the control.
            browser = await Puppeteer.LaunchAsync(new LaunchOptions
            {
                ExecutablePath = "/usr/bin/chromium",
                Headless = true,
                Args = new[] { "--no-sandbox", "--disable-gpu", "--disable-background-networking", "--disable-component-update", "--no-first-run" }
            });
            IPage page = (await browser.PagesAsync()).First();
            await page.SetRequestInterceptionAsync(true);
            CoreWebView2 = new CoreWebView2(page);
        }

        protected override void Dispose(bool disposing)
        {
            browser?.Dispose();
            browser = null;
            base.Dispose(disposing);
        }
    }
}

namespace Microsoft.Web.WebView2.Core
{
    /// <summary>
    /// Only All is defined here, whereas WebView2's enum also lists single kinds such as Document,
    /// Image and Script.
    /// </summary>
    public enum CoreWebView2WebResourceContext
    {
        All
    }

    public class CoreWebView2
    {
        internal readonly IPage Page;
        private readonly List<Regex> filters = new List<Regex>();

        public CoreWebView2Environment Environment { get; } = new CoreWebView2Environment();

        public event EventHandler<CoreWebView2WebResourceRequestedEventArgs> WebResourceRequested;

        internal CoreWebView2(IPage page)
        {
            Page = page;
            page.Request += (s, e) =>
            {
                var args = new CoreWebView2WebResourceRequestedEventArgs();
                if (filters.Any(f => f.IsMatch(e.Request.Url)))
                {
                    WebResourceRequested?.Invoke(this, args);
                }
                CoreWebView2WebResourceResponse r = args.Response;
                // The reason phrase is not passed on here, unlike WebView2, which sends it with
                // the status code.
                _ = r == null ? e.Request.ContinueAsync() : e.Request.RespondAsync(new ResponseData
                {
                    Status = (HttpStatusCode)r.StatusCode,
                    BodyData = r.Content == null ? new byte[0] : new BinaryReader(r.Content).ReadBytes((int)r.Content.Length),
                    Headers = r.Headers.Split('\n').Where(h => h.Contains(':')).ToDictionary(h => h.Split(':')[0].Trim(), h => (object)h.Substring(h.IndexOf(':') + 1).Trim())
                });
            };
        }

        public void Navigate(string uri)
        {
            _ = Page.GoToAsync(uri);
        }

        public void AddWebResourceRequestedFilter(string uri, CoreWebView2WebResourceContext context)
        {
            filters.Add(new Regex("^" + Regex.Escape(uri).Replace("\\*", ".*") + "$"));
        }
    }

    public class CoreWebView2Environment
    {
        public CoreWebView2WebResourceResponse CreateWebResourceResponse(Stream content, int statusCode, string reasonPhrase, string headers)
        {
            return new CoreWebView2WebResourceResponse { Content = content, StatusCode = statusCode, ReasonPhrase = reasonPhrase, Headers = headers };
        }
    }

    public class CoreWebView2WebResourceResponse
    {
        public Stream Content { get; set; }
        public int StatusCode { get; set; }
        public string ReasonPhrase { get; set; }
        public string Headers { get; set; }
    }

    public class CoreWebView2WebResourceRequestedEventArgs : EventArgs
    {
        public CoreWebView2WebResourceResponse Response { get; set; }
    }
}
