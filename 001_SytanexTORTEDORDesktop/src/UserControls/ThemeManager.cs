namespace Sytanex.TORTEDOR.Desktop.UserControls
{
    /// <summary>
    /// Names of the themes the windows tell apart.
    /// </summary>
    public static class ThemeManager
    {
        /// <summary>The dark theme, as LineColorHelper names it.</summary>
        public const string VALUE_DARK = "ExpressionDark";
    }
}
