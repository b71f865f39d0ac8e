using System.Collections.ObjectModel;
using Sytanex.TORTEDOR.EventManagers.Classes;

namespace Sytanex.TORTEDOR.Services.CallHistory
{
    /// <summary>
    /// The call history: the calls that left the monitored lines, newest first.
    /// </summary>
    public class CallHistoryService : ReadOnlyObservableCollection<Models.Entities.Calls.CallHistory>
    {
        // Inside this namespace CallHistory names the namespace, so the type is written in full.
        private static readonly CallHistoryService Instance = new CallHistoryService();

        private CallHistoryService()
            : base(EventManager.CallHistories)
        {
        }

        public static CallHistoryService GetInstance()
        {
            return Instance;
        }

        /// <summary>
        /// Starts an empty history, as for a new sign-in.
        /// </summary>
        public static void Reinit()
        {
            EventManager.CallHistories.Clear();
        }
    }
}
