using Sytanex.TORTEDOR.Models.BaseEntities;

namespace Sytanex.TORTEDOR.Models.Entities.Calls
{
    /// <summary>
    /// A call waiting on a park number. Line is the line that parked it, Partition the park
    /// number's and Number the parked party's.
    /// </summary>
    public class ParkedCall : Call
    {
        public string ParkNumber { get; set; }
    }
}
