namespace Sytanex.TORTEDOR.Desktop.LightMVVM.Automation
{
    /// <summary>
    /// What the console's automation keeps of the working day. No part of the program records
    /// anything in it, so a new session (Clear) has nothing to forget.
    /// </summary>
    public static class AutomationBusyDay
    {
        public static void Clear()
        {
        }
    }
}
