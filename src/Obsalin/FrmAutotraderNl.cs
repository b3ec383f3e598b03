/*
 * Collects leads through an embedded WebView2 browser for one account, restoring and saving that
 * account's session as JSON. Start opens the browser once, navigates to the configured URL and
 * awaits scrape. If the session is still processing afterwards, it hands off to StartDetail.
 * StartDetail locks the inputs and runs GetDetail, which visits each target, reads a phone number
 * and inserts or replaces a Lead in Result.Datas by ExtId. Session is the shared state:
 * IsProcessing gates both phases and the toggle button, and EndProcess restores the UI and writes
 * the session to disk.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using Obsalin.Shared;
using Sunny.UI;
using WebView2.DevTools.Dom;

namespace Obsalin
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public partial class FrmAutotraderNl : FrmWithCallBack
    {
        internal readonly Account Account;
        internal AppSession Session;
        internal WebView2DevToolsContext Driver;

        private int ToolId => this.Account.Id;

        private string ToolCode => this.Account.Code;

        /// <summary>
        /// Each account gets its own file; for example, code "ab" and id 7 give Sessions/ab-7.json
        /// under the application base directory.
        /// </summary>
        private string SessionFile => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Sessions", ToolCode + "-" + ToolId + ".json");

        public FrmAutotraderNl(Account account, dynamic frmMenu)
        {
            InitializeComponent();
            this.Account = account;
            Session = File.Exists(SessionFile) ? JsonConvert.DeserializeObject<AppSession>(File.ReadAllText(SessionFile)) : new AppSession(ToolCode, this.Name, new AppSettings());
            Session.Results.ForEach(Result.Datas.Add);
            // A saved IsProcessing of true means the last run was interrupted, so Continue is
            // offered; the flag is then cleared so the Proses button starts a run rather than
            // stopping one.
            BtnContinue.Visible = Session.IsProcessing;
            Session.IsProcessing = false;
            BtnProses.Text = BaseConfig<CT>.Current.Start;
            // One button toggles: while processing it stops, otherwise it starts a run without
            // awaiting it.
            BtnProses.Click += (s, e) =>
            {
                if (Session.IsProcessing)
                {
                    StopScrape();
                }
                else
                {
                    _ = Start();
                }
            };
            BtnContinue.Click += (s, e) => StartDetail();
            TimerWaiting.Tick += (s, e) => HideWaiting();
            timerSaveSetting.Tick += (s, e) => SaveSession(true);
        }

        public async Task Start()
        {
            // Re-entry guard, so a click during a run does not start a second one.
            if (Session.IsProcessing)
            {
                return;
            }
            Session.Category = Category.Text;
            Session.TargetLimit = (int)LimitResults.Value;
            Session.Page = 1;
            // Targets are cleared and Page is reset to 1, so a new run never mixes with targets
            // left from an earlier list.
            Session.Targets.Clear();
            Session.IsProcessing = true;
            BtnProses.Text = BaseConfig<CT>.Current.Stop;
            await OpenBrowser();
            Browser.CoreWebView2.Navigate(Session.Cfg.Url);
            await scrape();
            // If StopScrape cleared IsProcessing during scraping, the detail phase is skipped.
            if (Session.IsProcessing)
            {
                StartDetail();
            }
        }

        private async Task OpenBrowser()
        {
            // Driver acts as the set-up flag, so WebView2 start-up, URL filters and the DevTools
            // context happen once per form; TimerWaiting's tick later hides the overlay.
            if (Driver == null)
            {
                Waiting.Visible = true;
                TimerWaiting.Start();
                await Browser.EnsureCoreWebView2Async();
                ApplyFilterUrls();
                Driver = await Browser.CoreWebView2.CreateDevToolsContextAsync();
            }
        }

        private async void GetDetail()
        {
            await OpenBrowser();
            Progres.Value = 0;
            // Maximum equals the target count, so each StepProgress call advances the bar by one.
            Progres.Maximum = Session.Targets.Count;
            foreach (LeadTarget target in Session.Targets)
            {
                // Checked before each target, so Stop takes effect only after the current page has
                // been handled.
                if (!Session.IsProcessing)
                {
                    break;
                }
                Browser.CoreWebView2.Navigate(target.Url);
                // Waits a whole number of seconds chosen from the configured detail interval; for
                // example, 3 gives 3000 ms before the phone lookup.
                await Task.Delay(1000 * new RandomGenerator().RandomNumber(Session.Cfg.IntervalDetailMin, Session.Cfg.IntervalDetailMax));
                string phoneXpath = App.ProsesCode(ToolId, "");
                // When App.ProsesCode returns an empty XPath, the first anchor whose href starts
                // with tel: is used.
                if (phoneXpath.IsNullOrEmpty())
                {
                    phoneXpath = "//a[starts-with(@href,'tel:')]";
                }
                HtmlElement phoneElement = await WebView2Helper.WaitElementSafe(Driver, phoneXpath, true, 1000);
                // If no element appears within the one-second wait, the phone is stored as empty
                // rather than failing.
                string phone = phoneElement == null ? "" : await phoneElement.EvaluateFunctionAsync<string>("el => el.textContent");
                var lead = new Lead(target.ExtId, target.Name, target.Url, target.ToolCode, target.Keyword, phone);
                // Matching by ExtId makes a rerun replace existing rows instead of duplicating
                // them; -1 means the lead is new.
                int index = Result.Datas.ToList().FindIndex(l => l.ExtId == target.ExtId);
                // With IsSaveOnlyHasPhone set, a lead without a phone is only counted, and any
                // older row for it stays unchanged.
                if (Session.Cfg.IsSaveOnlyHasPhone && phone == "")
                {
                    Session.JmlIgnored++;
                }
                else if (index < 0)
                {
                    Result.Datas.Add(lead);
                    Session.JmlInsert++;
                }
                else
                {
                    Result.Datas[index] = lead;
                    Session.JmlUpdate++;
                }
                StepProgress();
            }
            EndProcess();
        }

        internal void SaveSession(bool isProcessing)
        {
            Session.IsProcessing = isProcessing;
            // Results and logs are copied into Session before serializing; creating the directory
            // first lets the first save succeed.
            Session.SetData(Result.Datas.ToList(), Session.Logs);
            Directory.CreateDirectory(Path.GetDirectoryName(SessionFile));
            File.WriteAllText(SessionFile, JsonConvert.SerializeObject(Session));
        }

        private void AddLog(string message, string type, bool error)
        {
            Session.Logs.Add(new Log(message, type, error));
        }

        private void StopScrape()
        {
            EndProcess();
        }

        public void ResetCount()
        {
            Session.JmlInsert = 0;
            Session.JmlUpdate = 0;
            Session.JmlIgnored = 0;
        }

        private void StartDetail()
        {
            BtnContinue.Visible = false;
            // Detail collection starts only when LastProcess equals the value from Module1.SERT;
            // otherwise the call just hides Continue.
            if (Session.LastProcess == Module1.SERT("", 1904721118))
            {
                Category.Enabled = false;
                LimitResults.Enabled = false;
                SaveToList.Enabled = false;
                BtnOtherOptions.Enabled = false;
                BtnActions.Enabled = false;
                Progres.Visible = true;
                BtnExportToExcel.Visible = false;
                Session.IsProcessing = true;
                Session.IsStopScroll = true;
                BtnProses.Text = BaseConfig<CT>.Current.Stop;
                BtnProses.Enabled = true;
                timerSaveSetting.Enabled = true;
                timerSaveToDb.Enabled = true;
                GetDetail();
            }
        }

        private void HideWaiting()
        {
            TimerWaiting.Stop();
            Waiting.Visible = false;
        }

        private void ApplyFilterUrls()
        {
            if (!string.IsNullOrEmpty(Session.Cfg.FilterUrls))
            {
                // Empty entries are kept, and every piece is applied to all resource contexts.
                var array = Session.Cfg.FilterUrls.Split(
                    Module1.SERT("杨", 343303956),
                    StringSplitOptions.None
                );
                Browser.InitFilterUrl(array, CoreWebView2WebResourceContext.All);
            }
        }

        private void EndProcess()
        {
            Session.IsStopScroll = true;
            // Clearing IsProcessing ends both loops at their next check.
            Session.IsProcessing = false;
            Category.Enabled = true;
            LimitResults.Enabled = true;
            SaveToList.Enabled = true;
            BtnAddList.Enabled = true;
            BtnRefreshList.Enabled = true;
            BtnOtherOptions.Enabled = true;
            BtnActions.Enabled = true;
            BtnProses.Text = BaseConfig<CT>.Current.Start;
            BtnProses.Enabled = true;
            Progres.Visible = false;
            // Export is shown only when there are rows.
            BtnExportToExcel.Visible = 0 < Result.Datas.Count;
            timerSaveSetting.Enabled = false;
            timerSaveToDb.Enabled = false;
            Session.LastUpdate = DateTime.Now;
            // Saving with false means the next launch will not offer Continue.
            SaveSession(false);
        }

        private void StepProgress()
        {
            Progres.Value = 1 + Progres.Value;
        }
    }
}
