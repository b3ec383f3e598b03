// Stand-in for the host program that loads the plug-in: it gives the plug-in an account and shows its window.
using System;
using System.Windows.Forms;
using Obsalin;

internal static class Program
{
    [STAThread]
    private static void Main()
    {
        var plugin = new AppPlugin(new Account { Code = "NL", Id = 1 }, null);
        Application.Run(plugin.PluginForm());
    }
}
