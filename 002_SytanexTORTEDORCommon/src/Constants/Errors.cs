namespace Sytanex.TORTEDOR.Common.Constants
{
    public static class Errors
    {
        public const string APP_ICON_NOT_FOUND = "Application icon not found: ";
    }
}
