namespace Sytanex.TORTEDOR.Services.Language
{
    /// <summary>
    /// The culture names of the console's languages.
    /// </summary>
    public static class LanguageFile
    {
        /// <summary>English, the language of the program's own resources.</summary>
        public const string LanguageEn = "en-US";
    }
}
