namespace Sytanex.TORTEDOR.Common.Constants
{
    public static class Config
    {
        public const string COMMA_DELIMITER = ",";
    }
}
