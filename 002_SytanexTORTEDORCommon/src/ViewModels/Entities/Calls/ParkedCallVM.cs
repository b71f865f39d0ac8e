using Sytanex.TORTEDOR.Models.Entities.Calls;

namespace Sytanex.TORTEDOR.ViewModels.Entities.Calls
{
    /// <summary>
    /// A call of the parked calls list.
    /// </summary>
    public class ParkedCallVM : ParkedCall
    {
        /// <summary>
        /// Set while the call is selected in the list.
        /// </summary>
        public bool IsSelected { get; set; }
    }
}
