namespace Sytanex.TORTEDOR.Collections.SpeedDials
{
    /// <summary>
    /// The dialog of a new speed dial.
    /// </summary>
    public class AddSpeedDialDataContext : SpeedDialEntryDataContext
    {
        public AddSpeedDialDataContext(string separator)
            : base(separator)
        {
        }

        public void Search(string name, string number, string department)
        {
            Find(name, number, department, string.Empty);
        }
    }
}
