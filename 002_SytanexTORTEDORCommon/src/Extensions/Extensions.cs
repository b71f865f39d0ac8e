/*
 * Reads the program version from the entry assembly's name, falling back to this assembly when
 * there is no entry assembly.
 */
using System.Reflection;

namespace Sytanex.TORTEDOR.Extensions
{
    public static class Extensions
    {
        /// <summary>The version of the running program.</summary>
        public static string GetApplicationVersion()
        {
            return (Assembly.GetEntryAssembly() ?? Assembly.GetExecutingAssembly()).GetName().Version.ToString();
        }
    }
}
