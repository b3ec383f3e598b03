/*
 * XORs each character of a string with an integer key, returning text only to callers from the
 * same assembly.
 */
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;

internal class Module1
{
    [DllImport("kernel32.dll")]
    private static extern unsafe bool VirtualProtect(byte* lpAddress, int dwSize, uint flNewProtect, ref uint lpflOldProtect);

    public static string SERT(string text, int key)
    {
        if (Assembly.GetExecutingAssembly().FullName != Assembly.GetCallingAssembly().FullName)
        {
            return null;
        }

        StringBuilder stringBuilder = new StringBuilder();

        foreach (char c in text)
        {
            // The cast to char keeps only the key's low 16 bits, and XOR-ing twice with one key
            // restores the input.
            stringBuilder.Append((char)(c ^ key));
        }

        return stringBuilder.ToString();
    }
}
