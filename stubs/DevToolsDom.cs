// Stand-in for the WebView2.DevTools.Dom package (not served here): the members the plug-in calls, answered by
// the page in Chromium through PuppeteerSharp; an XPath goes to Puppeteer as an "xpath/" selector.
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Web.WebView2.Core;
using PuppeteerSharp;

namespace WebView2.DevTools.Dom
{
    public static class DevToolsContextExtensions
    {
        public static Task<WebView2DevToolsContext> CreateDevToolsContextAsync(this CoreWebView2 core)
        {
            // Here the context only wraps the PuppeteerSharp page the browser control already
            // opened and completes at once, while the real package builds its context over the
            // control's DevTools protocol connection.
            return Task.FromResult(new WebView2DevToolsContext(core.Page));
        }
    }

    public class WebView2DevToolsContext
    {
        private readonly IPage page;

        internal WebView2DevToolsContext(IPage page)
        {
            this.page = page;
        }

        public Task<HtmlElement> WaitForXPathAsync(string xpath, int timeout = 30000)
        {
            return WaitForSelectorAsync("xpath/" + xpath, timeout);
        }

        public async Task<HtmlElement> WaitForSelectorAsync(string selector, int timeout = 30000)
        {
            IElementHandle handle = await page.WaitForSelectorAsync(selector, new WaitForSelectorOptions { Timeout = timeout });
            return handle == null ? null : new HtmlElement(handle);
        }
    }

    public class HtmlElement
    {
        private readonly IElementHandle handle;

        internal HtmlElement(IElementHandle handle)
        {
            this.handle = handle;
        }

        public async Task<HtmlElement[]> XPathAsync(string xpath)
        {
            return (await handle.QuerySelectorAllAsync("xpath/" + xpath)).Select(h => new HtmlElement(h)).ToArray();
        }

        public Task EvaluateFunctionAsync(string script, params object[] args)
        {
            return handle.EvaluateFunctionAsync(script, Handles(args));
        }

        public Task<T> EvaluateFunctionAsync<T>(string script, params object[] args)
        {
            return handle.EvaluateFunctionAsync<T>(script, Handles(args));
        }

        private static object[] Handles(object[] args)
        {
            return args.Select(a => a is HtmlElement e ? e.handle : a).ToArray();
        }
    }
}
