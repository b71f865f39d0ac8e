namespace Sytanex.TORTEDOR.Common.Constants
{
    public static class Initialization
    {
        public const string BLANK_SPACE = " ";
    }
}
