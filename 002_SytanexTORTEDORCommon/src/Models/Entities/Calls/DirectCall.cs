using Sytanex.TORTEDOR.Models.BaseEntities;

namespace Sytanex.TORTEDOR.Models.Entities.Calls
{
    /// <summary>
    /// A call on one of the console's monitored lines.
    /// </summary>
    public class DirectCall : Call
    {
    }
}
