namespace Sytanex.TORTEDOR.Common.Constants
{
    public static class Strings
    {
        public const string UNAVAILABLE = "Unavailable";
        public const string URL_SLASH = "/";
    }
}
