namespace Sytanex.TORTEDOR.Desktop
{
    /// <summary>
    /// A text column of a call-log grid that also names the property its rows are grouped by.
    /// </summary>
    public class DataGridTextColumn : System.Windows.Controls.DataGridTextColumn
    {
        public string GroupFieldName { get; set; }
    }
}
