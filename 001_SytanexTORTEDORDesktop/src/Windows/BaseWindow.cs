using System.Windows;

namespace Sytanex.TORTEDOR.Desktop.Windows
{
    /// <summary>
    /// The base of the program's dialogs that take their content from a data context.
    /// </summary>
    public class BaseWindow : Window
    {
    }
}
