using System;

namespace Sytanex.TORTEDOR.Models.Entities
{
    /// <summary>
    /// A route partition of the call manager; a directory number is unique within its partition.
    /// </summary>
    public class Partition
    {
        public Partition()
        {
        }

        public Partition(string name, string uuid, string description)
        {
            Name = name;
            Uuid = uuid;
            Description = description;
        }

        public string Name { get; set; }

        public string Uuid { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Compares the names; no partition is the same as one with an empty name.
        /// </summary>
        public static bool IsEquals(Partition first, Partition second, bool ignoreCase)
        {
            return string.Equals(first?.Name ?? string.Empty, second?.Name ?? string.Empty,
                ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }

        /// <summary>
        /// Compares two partition names as they are written (e.g. in a file), ignoring case.
        /// </summary>
        public static bool IsEqualsAsStrings(string first, string second)
        {
            return IsEquals(new Partition(first, null, null), new Partition(second, null, null), true);
        }
    }
}
