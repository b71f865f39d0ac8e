// Stand-in for the ComponentOne WPF controls: assembly-level attributes.
using System.Windows;
using System.Windows.Markup;

// XAML written with xmlns:c1="http://schemas.componentone.com/winfx/2006/xaml" finds the controls
// of both namespaces; xmlns:c1="clr-namespace:C1.WPF;assembly=C1.WPF" works without this.
[assembly: XmlnsDefinition("http://schemas.componentone.com/winfx/2006/xaml", "C1.WPF")]
[assembly: XmlnsDefinition("http://schemas.componentone.com/winfx/2006/xaml", "C1.WPF.Docking")]

// The default styles of C1HyperlinkButton and C1DockTabControl are in Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
