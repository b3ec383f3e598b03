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
        private async Task scrape(bool scrapeContinue = true)
        {
            int x = 0;
            DataList value1 = new DataList();
            try
            {
                while (true)
                {
                    await Task.Delay(5000);
                    x = 2;
                    if (base.IsDevelopment)
                    {
                        App.IsiListKode(ToolId, 201, "HTMLPengumuman", "ᘻᘻᙡᙸᘻᘻᙵᘻᘻᙼᘦᘻᘻᙧᙤᙵᙺᘻᘺᘺᘻᘺᘺᘻᘺᘺᘻᘺᘺᘻᘺᘺ");
                    }
                    string listBeforeXpath = App.ProsesCode(ToolId, "");
                    if (listBeforeXpath.IsNullOrEmpty()) listBeforeXpath = "//div[contains(@class,'performance')]//a[contains(@class,'button')]";
                    WebView2.DevTools.Dom.HtmlElement listingElement = await Driver.WaitForXPathAsync(listBeforeXpath);
                    if (listingElement == null)
                    {
                        AddLog(BaseConfig<CT>.Current.LinkNextPageNotFound, "\uEFD6\uEFF1\uEFF9\uEFF0", error: true);
                        StopScrape();
                        break;
                    }
                    x = 3;
                    if (base.IsDevelopment)
                    {
                        App.IsiListKode(ToolId, 201, "HTMLPengumuman", "⿈⿉⾊⾏");
                    }
                    string list = App.ProsesCode(ToolId, "//div[contains(@class,'performance')]//a[contains(@class,'button')]");
                    if (list.IsNullOrEmpty()) list = "㌛㌚㍙㍜";
                    WebView2.DevTools.Dom.HtmlElement[] element = await listingElement.XPathAsync(list);
                    if (element.Length == 0)
                    {
                        AddLog("ﶪﶈﶕﶞﶏﶙﶎ\uFDDAﶶﶓﶉﶎ\uFDDAﶴﶕﶎ\uFDDAﶼﶕﶏﶔﶞ", "낢낅낍낄", error: true);
                        StopScrape();
                        break;
                    }
                    x = 4;
                    foreach (WebView2.DevTools.Dom.HtmlElement el in element)
                    {
                        if (Session.Targets.Count < Session.TargetLimit)
                        {
                            value1 = new DataList();
                            await (el).EvaluateFunctionAsync("el => el.scrollIntoView({behavior:'instant',block:'center'})");
                            x = 5;
                            if (base.IsDevelopment)
                            {
                                App.IsiListKode(ToolId, 201, "HTMLPengumuman", "⸷⸶⸶\u2E71⸫");
                            }
                            string listXpath = App.ProsesCode(ToolId, "//div[contains(@class,'item-status--premium')]/h2");
                            if (listXpath.IsNullOrEmpty()) listXpath = "詅詄詄訃詙";
                            WebView2.DevTools.Dom.HtmlElement[] titleElements = await el.XPathAsync(listXpath);
                            if (titleElements.Length > 0)
                            {
                                value1.Name = await titleElements[0].EvaluateFunctionAsync<string>("", titleElements[0]);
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
                                value1.Url = await urlElements[0].EvaluateFunctionAsync<string>("el => el.href", urlElements[0]);
                            }
                            x = 7;
                            if (!string.IsNullOrEmpty(value1.Url))
                            {
                                x = 8;
                                string extId = value1.Url.Split("뵅뵕", StringSplitOptions.None).First().Split("ꖆ", StringSplitOptions.None).Last();
                                if (Session.Targets.Where(t => t.ExtId == extId).Count() == 0)
                                {
                                    Session.Targets.Add(new LeadTarget(extId, value1.Name, value1.Url, ToolCode, Session.SearchKeyword));
                                }
                            }
                        }
                    }
                    x = 9;
                    if (Session.IsDebug)
                    {
                        AddLog(string.Format("вЃЅЇтЙђПтятЙѓПтЇЎЇЏЇЌЖБтятгЗЇЗЇтЙѐПтІЃЖЃ", Session.Page, element.Length, Session.Targets.Count), "慊慭慥慬", error: true);
                    }
                    x = 10;
                    if (base.IsDevelopment)
                    {
                        App.IsiListKode(ToolId, 201, "HTMLPengumuman", "[{\"Id\":20,\"Code\":\"N200000\",\"Urut\":20,\"Content\":null,\"Name\":\"HTMLPengumuman\",\"Description\":\"Masih Proses Masuk\"}]");
                    }
                    string linkXpath = App.ProsesCode(ToolId, "");
                    if (linkXpath.IsNullOrEmpty())
                    {
                        linkXpath = "⸏⸏⹄⹉⹖\u2E7B⹃⹏⹎⹔⹁⹉⹎⹓⸈\u2E60⹃⹌⹁⹓⹓⸌⸇⹐⹁⹇⹅⸍⹎⹁⹖⹅\u2E7F\u2E7F⹄⹅⹓⹋⹔⹏⹐⸇⸉\u2E7D";
                    }
                    WebView2.DevTools.Dom.HtmlElement pagging = await WebView2Helper.WaitElementSafe(Driver, linkXpath, true, 30000);
                    if (pagging == null)
                    {
                        AddLog(BaseConfig<CT>.Current.LinkNextPageNotFound, "賷賐賘賑", error: true);
                        break;
                    }
                    x = 11;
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
                    x = 12;
                    WebView2.DevTools.Dom.HtmlElement[] pages = await pagging.XPathAsync(pagingXpath);
                    if (pages == null || pages.Length == 0)
                    {
                        AddLog(BaseConfig<CT>.Current.LimitResults, "㊪㊍㊅㊌", error: true);
                        break;
                    }
                    x = 13;
                    string pageText = await pages[0].EvaluateFunctionAsync<string>("֞כ׆ׅכ֞ו֏֞փ֏ָ֔֕֏֞֕֏", pages[0]);
                    x = 14;
                    int nextPage = int.Parse(pageText) + 1;
                    pageText = nextPage.ToString();
                    if (base.IsDevelopment)
                    {
                        App.IsiListKode(ToolId, 201, "ᗞᗼᗭᗕᗰᗪᗭᗆᗉᗸᗾᗰᗷᗾᗗᗼᗡᗭ", "ቂቃቃሀህቃቃሟሜልሂቃቃልሷሏሃሂመልህሂሟቄመሉሔመቄቅቀቋ" + pageText + "뙋뙅똱");
                    }
                    x = 15;
                    string nextPageXpath = App.ProsesCode(ToolId, "");
                    if (nextPageXpath.IsNullOrEmpty())
                    {
                        nextPageXpath = "" + pageText + "";
                    }
                    else
                    {
                        string pagePlaceholder = "⪅⪮⪟⪙⪛⪷⪐⪃";
                        if (nextPageXpath.Contains(pagePlaceholder))
                        {
                            nextPageXpath = nextPageXpath.Replace(pagePlaceholder, pageText);
                        }
                    }
                    WebView2.DevTools.Dom.HtmlElement[] nextPages = await pagging.XPathAsync(nextPageXpath ?? "");
                    if (nextPages.Length > 0)
                    {
                        x = 16;
                        await nextPages[0].EvaluateFunctionAsync("el => el.click()");
                        int num = new RandomGenerator().RandomNumber(Session.Cfg.IntervalNextPageMin, Session.Cfg.IntervalNextPageMax);
                        await Task.Delay(num * 1000);
                        await nextPages[0].EvaluateFunctionAsync("");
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
                Exception ex2 = ex;
                int num2 = x;
                AddLog(string.Format("{0}. Scrape Fatal Error: {1}", num2, ex2.Message), "滉滾滾滣滾", error: true);
            }
        }
    }
}
