/*
 * Defines what a plug-in offers its host, and a window titled with the account code that shows the
 * plug-in form as a borderless child filling it.
 */
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Obsalin;

public interface IPlugin2
{
    string Name();

    FrmTemplate PluginForm();

    Task Start();

    void Stop();

    void ResetCount();
}

public class Account
{
    public string Code { get; set; }

    public int Id { get; set; }
}

public class FrmTemplate : Form
{
    public FrmTemplate(Account account, dynamic frmMenu, Form plugin)
    {
        this.Text = account.Code;
        this.ClientSize = plugin.Size;
        // WinForms refuses to add a top-level form as a child control.
        plugin.TopLevel = false;
        plugin.FormBorderStyle = FormBorderStyle.None;
        plugin.Dock = DockStyle.Fill;
        this.Controls.Add(plugin);
        plugin.Show();
    }
}
