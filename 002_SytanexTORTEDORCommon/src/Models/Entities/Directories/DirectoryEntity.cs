namespace Sytanex.TORTEDOR.Models.Entities.Directories
{
    /// <summary>
    /// A contact of the directory source.
    /// </summary>
    public class DirectoryEntity
    {
        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Number { get; set; }

        public string Mail { get; set; }

        public string Department { get; set; }

        public Partition Partition { get; set; }

        /// <summary>
        /// The partition's name; empty when the contact has none.
        /// </summary>
        public string PartitionName => Partition?.Name ?? string.Empty;
    }
}
