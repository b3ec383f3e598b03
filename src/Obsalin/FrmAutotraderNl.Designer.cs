using System.ComponentModel;
using System.Windows.Forms;

namespace Obsalin
{
    partial class FrmAutotraderNl
    {
        private IContainer components;
        private FlowLayoutPanel Panel;
        internal Button BtnProses;
        internal Button BtnContinue;
        private Button BtnOtherOptions;
        private Button BtnActions;
        private Button BtnExportToExcel;
        private Button BtnAddList;
        private Button BtnRefreshList;
        private ComboBox Category;
        private ComboBox SaveToList;
        private NumericUpDown LimitResults;
        internal ProgressBar Progres;
        internal Label Waiting;
        private Timer TimerWaiting;
        private Timer timerSaveSetting;
        private Timer timerSaveToDb;
        private Microsoft.Web.WebView2.WinForms.WebView2 Browser;
        internal ResultGrid Result;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.components?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new Container();
            this.Panel = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            this.BtnProses = new Button();
            this.BtnContinue = new Button { Text = "Continue", Visible = false };
            this.BtnOtherOptions = new Button { Text = "Options" };
            this.BtnActions = new Button { Text = "Actions" };
            this.BtnExportToExcel = new Button { Text = "Export", Visible = false };
            this.BtnAddList = new Button { Text = "Add list" };
            this.BtnRefreshList = new Button { Text = "Refresh" };
            this.Category = new ComboBox();
            this.SaveToList = new ComboBox();
            this.LimitResults = new NumericUpDown { Maximum = 10000, Value = 10 };
            this.Progres = new ProgressBar { Visible = false };
            this.Waiting = new Label { Text = "Waiting...", AutoSize = true, Visible = false };
            this.TimerWaiting = new Timer(this.components) { Interval = 3000 };
            this.timerSaveSetting = new Timer(this.components) { Interval = 15000 };
            this.timerSaveToDb = new Timer(this.components);
            this.Browser = new Microsoft.Web.WebView2.WinForms.WebView2 { Dock = DockStyle.Bottom, Height = 200 };
            this.Result = new ResultGrid { Dock = DockStyle.Fill };
            this.Panel.Controls.AddRange(new Control[] { this.Category, this.LimitResults, this.BtnProses, this.BtnContinue, this.SaveToList, this.BtnAddList, this.BtnRefreshList, this.BtnOtherOptions, this.BtnActions, this.BtnExportToExcel, this.Progres, this.Waiting });
            this.Controls.Add(this.Result);
            this.Controls.Add(this.Browser);
            this.Controls.Add(this.Panel);
            this.ClientSize = new System.Drawing.Size(900, 600);
            this.Name = "FrmAutotraderNl";
        }
    }
}
