namespace Sytanex.TORTEDOR.Common
{
    /// <summary>
    /// Fixed texts shown beside values.
    /// </summary>
    public static class Texts
    {
        /// <summary>Stands before the program's version.</summary>
        public const string Console = "Console v";
    }
}
