// Stand-in for the SunnyUI package (not served here): only the string extension the plug-in calls.
namespace Sunny.UI
{
    public static class StringExtension
    {
        public static bool IsNullOrEmpty(this string s)
        {
            return string.IsNullOrEmpty(s);
        }
    }
}
