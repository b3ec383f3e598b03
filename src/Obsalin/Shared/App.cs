/*
 * Provides small shared helpers: a table of code text per tool, a named list entry, a wait for a
 * page element that returns null instead of throwing, and a random number in an inclusive range.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using WebView2.DevTools.Dom;

namespace Obsalin.Shared;

public static class App
{
    private static readonly Dictionary<int, string> Codes = new Dictionary<int, string>();

    public static void IsiListKode(int toolId, int kode, string name, string content)
    {
        Codes[toolId] = content;
    }

    public static string ProsesCode(int toolId, string code)
    {
        // Returns the content last stored for this tool, or the given code unchanged when none was
        // stored.
        return Codes.TryGetValue(toolId, out string filled) ? filled : code;
    }
}

public class DataList
{
    public string Name { get; set; }

    public string Url { get; set; }
}

public static class WebView2Helper
{
    public static async Task<HtmlElement> WaitElementSafe(WebView2DevToolsContext driver, string path, bool isXPath, int timeoutMs)
    {
        try
        {
            return isXPath ? await driver.WaitForXPathAsync(path, timeoutMs) : await driver.WaitForSelectorAsync(path, timeoutMs);
        }
        catch (Exception)
        {
            return null;
        }
    }
}

public class RandomGenerator
{
    private static readonly Random Random = new Random();

    public int RandomNumber(int min, int max)
    {
        // Next excludes its upper bound, so max + 1 makes max reachable: RandomNumber(1, 1) gives
        // 1.
        return Random.Next(min, max + 1);
    }
}
