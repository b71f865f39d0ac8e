namespace Sytanex.TORTEDOR.Resources
{
    /// <summary>
    /// Names of the program's themes.
    /// </summary>
    public static class Resource
    {
        public const string LiteOrange = "LiteOrange";
    }
}
