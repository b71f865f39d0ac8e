namespace Sytanex.TORTEDOR.Models.Entities
{
    /// <summary>
    /// The saved place and visibility of one grid column, found by its ColumnId.
    /// </summary>
    public class GridViewColumnInfo
    {
        public string ColumnId { get; set; }

        /// <summary>The header text the column was last shown with.</summary>
        public string Name { get; set; }

        public int DisplayIndex { get; set; }

        public bool IsVisible { get; set; } = true;

        public bool IsLast { get; set; }
    }
}
