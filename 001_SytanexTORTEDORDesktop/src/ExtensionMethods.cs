/*
 * Extension helpers: one turns a drawing Icon into a WPF ImageSource through its native handle,
 * the other prefixes the URL slash constant when it is absent.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using static Sytanex.TORTEDOR.Common.Constants;

namespace Sytanex.TORTEDOR.Desktop
{
    internal static class ExtensionMethods
    {
        internal static ImageSource ToImageSource(this Icon icon)
        {
            return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
        }

        internal static string EnsureForwardSlash(this string url)
        {
            // Contains searches the whole string, not only its start, so a url with the slash
            // anywhere inside is returned unchanged.
            if (url.Contains(Strings.URL_SLASH)) //Url
            {
                return url;
            }
            return Strings.URL_SLASH + url;
        }
    }
}
