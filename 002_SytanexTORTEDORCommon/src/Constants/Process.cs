namespace Sytanex.TORTEDOR.Common.Constants
{
    public static class Process
    {
        public const string PROCESS_CMD = "cmd";
        public const string PROCESS_NET_STAT = "netstat -ano";
        public const string PROCESS_QUIT = "exit";
    }
}
