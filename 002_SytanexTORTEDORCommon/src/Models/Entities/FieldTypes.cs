namespace Sytanex.TORTEDOR.Models.Entities
{
    /// <summary>
    /// The kind of data a mapped field holds. The names are also the CSV headers of a speed-dial
    /// import (read with spaces removed, case ignored).
    /// </summary>
    public enum FieldTypes
    {
        Text,
        DisplayName,
        Name,
        Number,
        Partition,
        Department,
        Email
    }
}
