namespace Sytanex.TORTEDOR.EventManagers.BackgroundWorkers
{
    /// <summary>
    /// The call-forward states of the speed-dial numbers. The JTAPI helper reports every change of
    /// a watched number's forwarding by itself, and the console asks for the first states once it
    /// is ready (EventManager.GetInitialCallForwardPresence), so Init has no polling to start.
    /// </summary>
    public class CallForwardStatusBG
    {
        private CallForwardStatusBG()
        {
        }

        public static CallForwardStatusBG Current { get; } = new CallForwardStatusBG();

        public void Init()
        {
        }
    }
}
