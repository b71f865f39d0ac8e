// Stand-in for the ComponentOne WPF controls: a button drawn as a hyperlink.
using System.Windows;
using System.Windows.Controls;

namespace C1.WPF
{
    /// <summary>
    /// A button that looks like a hyperlink: underlined text in the link colour and a hand cursor
    /// (its style is in Themes/Generic.xaml). Content and Click are Button's own.
    /// </summary>
    public class C1HyperlinkButton : Button
    {
        static C1HyperlinkButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(C1HyperlinkButton), new FrameworkPropertyMetadata(typeof(C1HyperlinkButton)));
        }
    }
}
