/*
 * Scrapes vehicle listings page by page from a browser session driven through WebView2 DevTools
 * and stores each new listing as a LeadTarget in Session.Targets until Session.TargetLimit is
 * reached. Each selector comes from App.ProsesCode for ToolId, and a fixed fallback is used when
 * that returns null or empty. In development mode an App.IsiListKode call comes right before the
 * lookup it pairs with. Each page is read for the listings container and then each listing's title
 * and link. After that the loop finds and clicks the next page link, waits a random interval and
 * loops.
 */
using Obsalin.Shared;
using Sunny.UI;
using WebView2.DevTools.Dom;
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Obsalin
{
    public partial class FrmAutotraderNl : FrmWithCallBack
    {
        /// <summary>
        /// The method runs until the target limit is reached, a required element is missing or an
        /// exception occurs. On a missing element it logs and breaks, and some of those paths also
        /// call StopScrape. The scrapeContinue argument is not read in the shown body.
        /// </summary>
        private async Task scrape(bool scrapeContinue = true)
        {
            // Set to a new number at each stage so that the catch block can report which stage was
            // running when something threw.
            int step = 0;
            DataList item = new DataList();
            try
            {
                while (true)
                {
                    // Every iteration, including the first, waits five seconds before querying the
                    // page, which gives a freshly loaded or clicked page time to render.
                    await Task.Delay(5000);
                    step = 2;
                    if (base.IsDevelopment)
                    {
                        App.IsiListKode(ToolId, 201, "HTMLPengumuman", "ᘻᘻᙡᙸᘻᘻᙵᘻᘻᙼᘦᘻᘻᙧᙤᙵᙺᘻᘺᘺᘻᘺᘺᘻᘺᘺᘻᘺᘺᘻᘺᘺ");
                    }
                    string listBeforeXpath = App.ProsesCode(ToolId, "");
                    if (listBeforeXpath.IsNullOrEmpty()) listBeforeXpath = "//div[contains(@class,'performance')]//a[contains(@class,'button')]";
                    WebView2.DevTools.Dom.HtmlElement listingElement = await Driver.WaitForXPathAsync(listBeforeXpath);
                    if (listingElement == null)
                    {
                        // A missing container is treated as fatal: the scrape is stopped through
                        // StopScrape as well as by leaving the loop.
                        AddLog(BaseConfig<CT>.Current.LinkNextPageNotFound, "\uEFD6\uEFF1\uEFF9\uEFF0", error: true);
                        StopScrape();
                        break;
                    }
                    step = 3;
                    if (base.IsDevelopment)
                    {
                        App.IsiListKode(ToolId, 201, "HTMLPengumuman", "⿈⿉⾊⾏");
                    }
                    string list = App.ProsesCode(ToolId, "//div[contains(@class,'performance')]//a[contains(@class,'button')]");
                    if (list.IsNullOrEmpty()) list = "㌛㌚㍙㍜";
                    WebView2.DevTools.Dom.HtmlElement[] items = await listingElement.XPathAsync(list);
                    // An empty listing set also stops the scrape and is not retried.
                    if (items.Length == 0)
                    {
                        AddLog("ﶪﶈﶕﶞﶏﶙﶎ\uFDDAﶶﶓﶉﶎ\uFDDAﶴﶕﶎ\uFDDAﶼﶕﶏﶔﶞ", "낢낅낍낄", error: true);
                        StopScrape();
                        break;
                    }
                    step = 4;
                    foreach (WebView2.DevTools.Dom.HtmlElement el in items)
                    {
                        // Once the limit is hit, the remaining elements are skipped rather than
                        // breaking out early. The loop exit happens later, after the paging
                        // element has been found.
                        if (Session.Targets.Count < Session.TargetLimit)
                        {
                            // A fresh DataList for each listing stops a previous listing's Name or
                            // Url from carrying over when an XPath finds nothing.
                            item = new DataList();
                            // Scrolling each listing to the centre triggers content that only
                            // renders when visible before its fields are read.
                            await (el).EvaluateFunctionAsync("el => el.scrollIntoView({behavior:'instant',block:'center'})");
                            step = 5;
                            if (base.IsDevelopment)
                            {
                                App.IsiListKode(ToolId, 201, "HTMLPengumuman", "⸷⸶⸶\u2E71⸫");
                            }
                            string listXpath = App.ProsesCode(ToolId, "//div[contains(@class,'item-status--premium')]/h2");
                            if (listXpath.IsNullOrEmpty()) listXpath = "詅詄詄訃詙";
                            WebView2.DevTools.Dom.HtmlElement[] titleElements = await el.XPathAsync(listXpath);
                            if (titleElements.Length > 0)
                            {
                                item.Name = await titleElements[0].EvaluateFunctionAsync<string>("", titleElements[0]);
                            }
                            if (base.IsDevelopment)
                            {
                                App.IsiListKode(ToolId, 201, "⋦⋄⋕⋭⋈⋒⋕⋾⋴⋓⋍", "呥呤呤吪");
                            }
                            string listXpath2 = App.ProsesCode(ToolId, "//div[contains(@class,'item-status--premium')]/h2/a");
                            if (listXpath2.IsNullOrEmpty()) listXpath2 = "斪斫斫日";
                            WebView2.DevTools.Dom.HtmlElement[] urlElements = await el.XPathAsync(listXpath2);
                            if (urlElements.Length > 0)
                            {
                                // The href property is read through script, so the browser
                                // supplies the resolved absolute URL rather than the raw attribute
                                // text.
                                item.Url = await urlElements[0].EvaluateFunctionAsync<string>("el => el.href", urlElements[0]);
                            }
                            step = 7;
                            // Listings without a URL are dropped, because the external id is
                            // derived from it.
                            if (!string.IsNullOrEmpty(item.Url))
                            {
                                step = 8;
                                // The id is what is left after cutting the URL at the first
                                // occurrence of one separator and keeping the part after the last
                                // occurrence of another. If a separator is absent, Split returns
                                // the whole string, so the id can fall back to a larger part of
                                // the URL.
                                string extId = item.Url.Split("뵅뵕", StringSplitOptions.None).First().Split("ꖆ", StringSplitOptions.None).Last();
                                // De-duplicates by ExtId, so a listing seen again on another page
                                // or in a repeated pass is not added twice.
                                if (Session.Targets.Where(t => t.ExtId == extId).Count() == 0)
                                {
                                    Session.Targets.Add(new LeadTarget(extId, item.Name, item.Url, ToolCode, Session.SearchKeyword));
                                }
                            }
                        }
                    }
                    step = 9;
                    if (Session.IsDebug)
                    {
                        // The debug summary logs the current page number, how many listings the
                        // page held and the running target count.
                        AddLog(string.Format("вЃЅЇтЙђПтятЙѓПтЇЎЇЏЇЌЖБтятгЗЇЗЇтЙѐПтІЃЖЃ", Session.Page, items.Length, Session.Targets.Count), "慊慭慥慬", error: true);
                    }
                    step = 10;
                    if (base.IsDevelopment)
                    {
                        App.IsiListKode(ToolId, 201, "HTMLPengumuman", "[{\"Id\":20,\"Code\":\"N200000\",\"Urut\":20,\"Content\":null,\"Name\":\"HTMLPengumuman\",\"Description\":\"Masih Proses Masuk\"}]");
                    }
                    string linkXpath = App.ProsesCode(ToolId, "");
                    if (linkXpath.IsNullOrEmpty())
                    {
                        linkXpath = "⸏⸏⹄⹉⹖\u2E7B⹃⹏⹎⹔⹁⹉⹎⹓⸈\u2E60⹃⹌⹁⹓⹓⸌⸇⹐⹁⹇⹅⸍⹎⹁⹖⹅\u2E7F\u2E7F⹄⹅⹓⹋⹔⹏⹐⸇⸉\u2E7D";
                    }
                    // The helper waits up to 30000 ms for the paging block. A null result ends the
                    // scrape as if no next page existed.
                    WebView2.DevTools.Dom.HtmlElement paging = await WebView2Helper.WaitElementSafe(Driver, linkXpath, true, 30000);
                    if (paging == null)
                    {
                        AddLog(BaseConfig<CT>.Current.LinkNextPageNotFound, "賷賐賘賑", error: true);
                        break;
                    }
                    step = 11;
                    // The limit is checked only after paging has been located, so a full target
                    // list still costs one paging lookup before the loop ends.
                    if (!(Session.Targets.Count < Session.TargetLimit))
                    {
                        break;
                    }
                    if (base.IsDevelopment)
                    {
                        App.IsiListKode(ToolId, 201, "HTMLPengumuman", "[{\"Id\":20,\"Code\":\"N200000\",\"Urut\":20,\"Content\":null,\"Name\":\"HTMLPengumuman\",\"Description\":\"Masih Proses pagingXpath [SearchElementIndex]\"}]");
                    }
                    string pagingXpath = App.ProsesCode(ToolId, "");
                    if (pagingXpath.IsNullOrEmpty())
                    {
                        pagingXpath = "//div[contains(@class,'pager')]//a[contains(@class,'active')]/following-sibling::*[1][self::a]";
                    }
                    step = 12;
                    WebView2.DevTools.Dom.HtmlElement[] pages = await paging.XPathAsync(pagingXpath);
                    // No match after the active page link means the last page has been reached,
                    // and that is logged as the results limit.
                    if (pages == null || pages.Length == 0)
                    {
                        AddLog(BaseConfig<CT>.Current.LimitResults, "㊪㊍㊅㊌", error: true);
                        break;
                    }
                    step = 13;
                    string pageText = await pages[0].EvaluateFunctionAsync<string>("֞כ׆ׅכ֞ו֏֞փ֏ָ֔֕֏֞֕֏", pages[0]);
                    step = 14;
                    // int.Parse throws on non-numeric text, which the catch block reports with
                    // step 14. For example, text "3" yields nextPage 4 and pageText "4".
                    int nextPage = int.Parse(pageText) + 1;
                    pageText = nextPage.ToString();
                    if (base.IsDevelopment)
                    {
                        App.IsiListKode(ToolId, 201, "ᗞᗼᗭᗕᗰᗪᗭᗆᗉᗸᗾᗰᗷᗾᗗᗼᗡᗭ", "ቂቃቃሀህቃቃሟሜልሂቃቃልሷሏሃሂመልህሂሟቄመሉሔመቄቅቀቋ" + pageText + "뙋뙅똱");
                    }
                    step = 15;
                    string nextPageXpath = App.ProsesCode(ToolId, "");
                    if (nextPageXpath.IsNullOrEmpty())
                    {
                        nextPageXpath = "" + pageText + "";
                    }
                    else
                    {
                        // A configured next-page XPath may contain this placeholder, which is
                        // replaced with the computed page number. Without the placeholder the
                        // configured XPath is used as is.
                        string pagePlaceholder = "⪅⪮⪟⪙⪛⪷⪐⪃";
                        if (nextPageXpath.Contains(pagePlaceholder))
                        {
                            nextPageXpath = nextPageXpath.Replace(pagePlaceholder, pageText);
                        }
                    }
                    // The null-coalescing guard means XPathAsync always receives a string even if
                    // the XPath ended up null.
                    WebView2.DevTools.Dom.HtmlElement[] nextPages = await paging.XPathAsync(nextPageXpath ?? "");
                    if (nextPages.Length > 0)
                    {
                        step = 16;
                        await nextPages[0].EvaluateFunctionAsync("el => el.click()");
                        // The delay is drawn from the configured minimum and maximum in seconds
                        // and converted to milliseconds, so a draw of 2 waits 2000 ms.
                        int num = new RandomGenerator().RandomNumber(Session.Cfg.IntervalNextPageMin, Session.Cfg.IntervalNextPageMax);
                        await Task.Delay(num * 1000);
                        await nextPages[0].EvaluateFunctionAsync("");
                        // Session.Page advances only after a successful click, so the debug log on
                        // the next pass shows the page that was just loaded.
                        Session.Page++;
                    }
                    else
                    {
                        AddLog(BaseConfig<CT>.Current.LimitResults, "억얒얚얓", error: true);
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the whole scrape. Only the step number and message are
                // logged, and StopScrape is not called from here.
                AddLog(string.Format("{0}. Scrape Fatal Error: {1}", step, ex.Message), "滉滾滾滣滾", error: true);
            }
        }
    }
}
