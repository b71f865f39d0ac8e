namespace Sytanex.TORTEDOR.Models.Entities
{
    /// <summary>
    /// One directory field: the source field (MappedName) that fills a directory entry property
    /// (PropertyName), the header text of its directory column, and that column's visibility and
    /// width (0 = not set).
    /// </summary>
    public class FieldMapping
    {
        public FieldMapping(string propertyName, string mappedName, string headerText, FieldTypes fieldType, string sampleData)
        {
            PropertyName = propertyName;
            MappedName = mappedName;
            HeaderText = headerText;
            FieldType = fieldType;
            SampleData = sampleData;
        }

        public string PropertyName { get; }

        public string MappedName { get; }

        public string HeaderText { get; }

        public FieldTypes FieldType { get; }

        /// <summary>A value of the field from the source, shown while mapping; not saved.</summary>
        public string SampleData { get; set; }

        public bool IsVisible { get; set; } = true;

        public double Width { get; set; }
    }
}
