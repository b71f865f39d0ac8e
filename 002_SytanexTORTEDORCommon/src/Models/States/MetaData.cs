/*
 * Fixed English notices grouped by area: AXL changes need a program restart, while network and
 * JTAPI settings take effect on reconnect. Being const, they are copied into the code that uses
 * them.
 */
namespace Sytanex.TORTEDOR.Models.States
{
    /// <summary>
    /// Notices on when changed settings take effect.
    /// </summary>
    public static class MetaData
    {
        public static class CallWorkflow
        {
            public const string RestartToUseNewSettings = "Restart the program to use new AXL settings.";
        }

        public static class Network
        {
            public const string ReconnectToUseNewSettings = "Reconnect to use new network settings.";
            public const string ProgramJtapiCompleteSettings = "Complete the JTAPI settings in Options; the program uses them once it reconnects.";
        }
    }
}
