namespace Sytanex.TORTEDOR.Services.Themes
{
    /// <summary>
    /// The theme the main window applies, for the windows that follow it.
    /// </summary>
    public class ThemeService
    {
        private static readonly ThemeService _instance = new ThemeService();

        public static ThemeService Instance => _instance;

        public string CurrentTheme { get; set; }
    }
}
