using System;
using System.Collections.ObjectModel;
using Sytanex.TORTEDOR.EventManagers.Classes;
using Sytanex.TORTEDOR.EventsArgs.Events;
using Sytanex.TORTEDOR.ViewModels.Entities.Calls;

namespace Sytanex.TORTEDOR.Collections.Calls
{
    /// <summary>
    /// The calls list: the calls on the monitored lines, as the JTAPI helper reports them.
    /// </summary>
    public class DirectCallDataContext : ReadOnlyObservableCollection<DirectCallVM>
    {
        public DirectCallDataContext()
            : base(EventManager.GetDirectCallCollection())
        {
        }

        /// <summary>
        /// The main window shows a dial pad for what is raised here; the calls list raises nothing
        /// through it.
        /// </summary>
        public static event EventHandler<DialPadEventArg> DialPadWindow;
    }
}
