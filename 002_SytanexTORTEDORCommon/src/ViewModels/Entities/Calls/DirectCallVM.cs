using Sytanex.TORTEDOR.Models.Entities.Calls;

namespace Sytanex.TORTEDOR.ViewModels.Entities.Calls
{
    /// <summary>
    /// A call of the calls list.
    /// </summary>
    public class DirectCallVM : DirectCall
    {
        /// <summary>
        /// Set while the call is selected in the list.
        /// </summary>
        public bool IsSelected { get; set; }
    }
}
