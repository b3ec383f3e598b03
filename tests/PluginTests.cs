/*
 * Drives the plug-in end to end through its window. Each test opens an AppPlugin under its own
 * account code, sometimes after writing a saved session to Sessions/<code>-1.json. It then runs
 * the plug-in against local HTML pages and pumps the WinForms message loop until the run ends.
 * Finally it checks buttons, logs, counters, results and the saved file.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using Obsalin;
using Xunit;

namespace Tests
{
    public class PluginTests
    {
        private static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        private static readonly string Sessions = Path.Combine(Dir, "Sessions");
        private static readonly CT Texts = BaseConfig<CT>.Current;

        static PluginTests()
        {
            if (Directory.Exists(Sessions))
            {
                // Runs once before any test, so files left by an earlier test run cannot be loaded
                // as saved sessions.
                Directory.Delete(Sessions, true);
            }
        }

        private static string SessionFile(string code) => Path.Combine(Sessions, code + "-1.json");

        private static string Page(string name) => new Uri(Path.Combine(Dir, "pages", name)).AbsoluteUri;

        private static AppPlugin Open(string code, AppSession saved = null)
        {
            // Awaits inside the plug-in then resume on this thread, where Pump's DoEvents runs
            // them.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            if (saved != null)
            {
                Directory.CreateDirectory(Sessions);
                File.WriteAllText(SessionFile(code), JsonConvert.SerializeObject(saved));
            }
            var plugin = new AppPlugin(new Account { Code = code, Id = 1 }, null);
            plugin.PluginForm().Show();
            return plugin;
        }

        // A session saved mid-run, with one target a phone (a detail page without a phone for "").
        private static AppSession MidRun(bool onlyPhone, params string[] phones)
        {
            var session = new AppSession("", "", new AppSettings { IsSaveOnlyHasPhone = onlyPhone, IntervalDetailMin = 1, IntervalDetailMax = 1 });
            // Marking the session as still processing is what makes Continue appear when it is
            // opened.
            session.IsProcessing = true;
            for (int i = 0; i < phones.Length; i++)
            {
                // Each target points at detail.html with its phone as the query, e.g.
                // detail.html?0611, while an empty phone gives detail.html? with nothing after it.
                session.Targets.Add(new LeadTarget("id" + i, "Car " + i, Page("detail.html") + "?" + phones[i], "", ""));
            }
            return session;
        }

        private static void Pump(Func<bool> done)
        {
            // Each wait gets at most 90 seconds, and the final assert fails the test if done is
            // still false then.
            DateTime end = DateTime.Now.AddSeconds(90);
            while (!done() && DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            Assert.True(done());
        }

        private static FrmAutotraderNl Run(AppPlugin plugin, string page, string filter = "")
        {
            FrmAutotraderNl form = plugin.FrmPlugin;
            form.Session.Cfg.Url = Page(page);
            form.Session.Cfg.FilterUrls = filter;
            _ = plugin.Start();
            // Start has already shown Waiting by the time it returns its task, so no pumping is
            // needed before this check.
            Assert.True(form.Waiting.Visible);
            Pump(() => !form.Session.IsProcessing);
            return form;
        }

        [Fact]
        public void NameAndWindow()
        {
            AppPlugin plugin = Open("name");
            string name = plugin.Name();
            // The account code plus two characters, the last being account id 1: "name" gives six
            // characters.
            Assert.Equal("name".Length + 2, name.Length);
            Assert.StartsWith("name", name);
            Assert.EndsWith("1", name);
            Assert.Same(plugin.FrmPlugin, plugin.PluginForm().Controls.Cast<Control>().Single());
            plugin.Stop();
        }

        [Fact]
        public void StartScrapesListingThenEndsRun()
        {
            AppPlugin plugin = Open("start");
            FrmAutotraderNl form = Run(plugin, "list.html");
            Assert.Equal(Texts.Start, form.BtnProses.Text);
            Assert.False(form.Waiting.Visible);
            Assert.Empty(form.Session.Targets);
            Assert.Equal(new[] { Texts.LinkNextPageNotFound }, form.Session.Logs.Select(l => l.Message));
            plugin.Stop();
        }

        [Fact]
        public void FilterRefusesMatchingRequestOnly()
        {
            AppPlugin plugin = Open("filter");
            FrmAutotraderNl form = Run(plugin, "title.html", "*/title.js");
            Assert.Equal(new[] { Texts.LinkNextPageNotFound }, form.Session.Logs.Select(l => l.Message));
            plugin.Stop();
        }

        [Fact]
        public void FailedTitleStepEndsInFatalError()
        {
            AppPlugin plugin = Open("fatal");
            Log log = Assert.Single(Run(plugin, "title.html").Session.Logs);
            Assert.StartsWith("5. Scrape Fatal Error", log.Message);
            Assert.True(log.IsError);
            plugin.Stop();
        }

        [Fact]
        public void ContinueFillsLeadsWithPhones()
        {
            AppPlugin plugin = Open("continue", MidRun(true, "0611", "0622", ""));
            FrmAutotraderNl form = plugin.FrmPlugin;
            Assert.True(form.BtnContinue.Visible);
            form.BtnContinue.PerformClick();
            Pump(() => !form.Session.IsProcessing);
            Assert.Equal(new[] { "0611", "0622" }, form.Result.Datas.Select(l => l.Phone));
            // Insert, update and ignored counts: the two leads with phones are inserted and the
            // phoneless one is ignored, since only leads with a phone are saved.
            Assert.Equal(new[] { 2, 0, 1 }, new[] { form.Session.JmlInsert, form.Session.JmlUpdate, form.Session.JmlIgnored });
            // The bar counts every target handled, the ignored one included: 3 of 3.
            Assert.Equal(3, form.Progres.Value);
            Assert.Equal(3, form.Progres.Maximum);
            AppSession saved = JsonConvert.DeserializeObject<AppSession>(File.ReadAllText(SessionFile("continue")));
            Assert.False(saved.IsProcessing);
            // The saved file marks the run as finished and keeps only the inserted leads, in
            // target order.
            Assert.Equal(new[] { "id0", "id1" }, saved.Results.Select(l => l.ExtId));
            plugin.Stop();
        }

        [Fact]
        public void LeadWithoutPhoneIsKeptAndUpdatedOnSecondPass()
        {
            AppPlugin plugin = Open("pass", MidRun(false, ""));
            plugin.FrmPlugin.BtnContinue.PerformClick();
            Pump(() => !plugin.FrmPlugin.Session.IsProcessing);
            // With IsSaveOnlyHasPhone false, the phoneless lead is kept with an empty phone.
            Assert.Equal("", plugin.FrmPlugin.Result.Datas.Single().Phone);
            plugin.Stop();

            plugin = Open("pass");
            Assert.False(plugin.FrmPlugin.BtnContinue.Visible);
            // Saving with true lets the next open continue the run again, as the click below
            // shows.
            plugin.FrmPlugin.SaveSession(true);
            plugin.Stop();

            plugin = Open("pass");
            FrmAutotraderNl form = plugin.FrmPlugin;
            form.BtnContinue.PerformClick();
            Pump(() => !form.Session.IsProcessing);
            Assert.Single(form.Result.Datas);
            // The insert comes from the first pass as saved; the second pass finds the same lead
            // and counts an update, leaving one row.
            Assert.Equal(new[] { 1, 1, 0 }, new[] { form.Session.JmlInsert, form.Session.JmlUpdate, form.Session.JmlIgnored });
            plugin.Stop();
        }

        [Fact]
        public void StopEndsRunAndClosesWindow()
        {
            AppPlugin plugin = Open("stop");
            FrmAutotraderNl form = plugin.FrmPlugin;
            form.Session.Cfg.Url = Page("list.html");
            form.BtnProses.PerformClick();
            // The first click counts as under way only once it has created the driver, so the
            // second click stops a run in progress.
            Pump(() => form.Driver != null);
            form.BtnProses.PerformClick();
            // Stopping takes effect within the click, with no pumping before these checks.
            Assert.False(form.Session.IsProcessing);
            Assert.Equal(Texts.Start, form.BtnProses.Text);
            plugin.Stop();
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void ResetCount()
        {
            AppPlugin plugin = Open("reset");
            AppSession session = plugin.FrmPlugin.Session;
            session.JmlInsert = session.JmlUpdate = session.JmlIgnored = 3;
            plugin.ResetCount();
            // ResetCount zeroes the same session object the form holds.
            Assert.Equal(new[] { 0, 0, 0 }, new[] { session.JmlInsert, session.JmlUpdate, session.JmlIgnored });
            plugin.Stop();
        }
    }
}
