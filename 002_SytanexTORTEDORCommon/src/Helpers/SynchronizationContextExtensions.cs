using System;
using System.Threading;

namespace Sytanex.TORTEDOR.Common.Helpers
{
    /// <summary>
    /// Hands work to the thread whose synchronization context a service captured (the UI thread
    /// in the program).
    /// </summary>
    public static class SynchronizationContextExtensions
    {
        /// <summary>Posts the action to the context; without one it runs at once on this thread.</summary>
        public static void PostOrRun(this SynchronizationContext context, Action action)
        {
            if (context != null)
                context.Post(state => action(), null);
            else
                action();
        }
    }
}
