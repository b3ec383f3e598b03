/*
 * Wraps one account as a plugin whose Start, Stop and ResetCount calls all forward to a single
 * trading form built in the constructor.
 */
using System.Threading.Tasks;

namespace Obsalin
{
    public class AppPlugin : IPlugin2
    {
        public readonly Account Account;
        public readonly FrmAutotraderNl FrmPlugin;
        public readonly FrmTemplate FrmTemplate;

        public AppPlugin(Account account, dynamic frmMenu)
        {
            this.Account = account;
            FrmPlugin = new FrmAutotraderNl(account, frmMenu);
            // The template form receives FrmPlugin, so FrmPlugin has to be built first.
            FrmTemplate = new FrmTemplate(account, frmMenu, FrmPlugin);
        }

        public string Name()
        {
            // Joins the account code and id with a separator that Module1.SERT decodes.
            return Account.Code + Module1.SERT("뺏", 196525730) + Account.Id;
        }

        public FrmTemplate PluginForm()
        {
            return FrmTemplate;
        }

        public async Task Start()
        {
            FrmPlugin.Start();
        }

        public void Stop()
        {
            FrmPlugin.Close();
        }

        public void ResetCount()
        {
            FrmPlugin.ResetCount();
        }
    }
}
