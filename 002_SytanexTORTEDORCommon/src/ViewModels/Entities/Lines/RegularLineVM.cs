using Sytanex.TORTEDOR.Models.BaseEntities;

namespace Sytanex.TORTEDOR.ViewModels.Entities.Lines
{
    /// <summary>
    /// A monitored line of the lines list.
    /// </summary>
    public class RegularLineVM : Line
    {
        /// <summary>
        /// Set while the line is selected in the list.
        /// </summary>
        public bool IsSelected { get; set; }
    }
}
