using System;
using System.Runtime.InteropServices;

using Microsoft.Web.WebView2.Core;
using Sunny.UI;

namespace Obsalin
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public partial class FrmAutotraderNl : FrmWithCallBack
    {
        private void dd()
        {
            BtnContinue.Visible = false;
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

        private void de()
        {
            TimerWaiting.Stop();
            Waiting.Visible = false;
        }

        private void df()
        {
            if (!string.IsNullOrEmpty(Session.Cfg.FilterUrls))
            {
                var array = Session.Cfg.FilterUrls.Split(
                    Module1.SERT("杨", 343303956),
                    StringSplitOptions.None
                );
                Browser.InitFilterUrl(array, CoreWebView2WebResourceContext.All);
            }
        }

        private void dh()
        {
            Session.IsStopScroll = true;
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
            BtnExportToExcel.Visible = 0 < Result.Datas.Count;
            timerSaveSetting.Enabled = false;
            timerSaveToDb.Enabled = false;
            Session.LastUpdate = DateTime.Now;
            SaveSession(false);
        }

        private void di()
        {
            Progres.Value = 1 + Progres.Value;
        }
    }
}
