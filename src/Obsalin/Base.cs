/*
 * Holds shared plug-in pieces: one default instance per settings type, the default UI texts, a
 * grid that shows every lead added to its list, and a helper that makes the browser refuse
 * requests by pattern.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace Obsalin;

public class FrmWithCallBack : Form
{
    public bool IsDevelopment { get; set; }
}

public static class BaseConfig<T> where T : new()
{
    /// <summary>
    /// Created once per type argument, so each read of BaseConfig&lt;CT&gt;.Current returns the
    /// same CT object.
    /// </summary>
    public static T Current { get; } = new T();
}

public class CT
{
    public string Start { get; set; } = "Start";

    public string Stop { get; set; } = "Stop";

    public string LinkNextPageNotFound { get; set; } = "Next page link not found";

    public string LimitResults { get; set; } = "No more results";
}

public class ResultGrid : DataGridView
{
    public BindingList<Lead> Datas { get; } = new BindingList<Lead>();

    public ResultGrid()
    {
        this.DataSource = this.Datas;
    }
}

public static class Extensions
{
    public static string[] Split(this string text, string separator, StringSplitOptions options)
    {
        return text.Split(new[] { separator }, options);
    }

    public static void InitFilterUrl(this Microsoft.Web.WebView2.WinForms.WebView2 browser, string[] urls, CoreWebView2WebResourceContext context)
    {
        CoreWebView2 core = browser.CoreWebView2;
        foreach (string url in urls)
        {
            core.AddWebResourceRequestedFilter(url, context);
        }
        // Every request matching a registered pattern gets an empty 403 reply and does not reach
        // the network; CoreWebView2 must already be initialized.
        core.WebResourceRequested += (s, e) => e.Response = core.Environment.CreateWebResourceResponse(null, 403, "Forbidden", "");
    }
}
