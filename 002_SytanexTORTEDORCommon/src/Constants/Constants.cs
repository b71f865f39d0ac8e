namespace Sytanex.TORTEDOR.Common.Constants
{
    public static class Constants
    {
        public const string SPACE_SEPARATOR = "------------------------------------------------------------";
    }
}
