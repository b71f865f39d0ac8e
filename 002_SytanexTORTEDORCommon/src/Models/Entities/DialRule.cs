namespace Sytanex.TORTEDOR.Models.Entities
{
    /// <summary>
    /// A rule that rewrites a dialled or looked-up number, as the profile keeps it.
    /// </summary>
    public class DialRule
    {
        public string Name { get; set; }

        public string Prefix { get; set; }

        public string NumberOfDigits { get; set; }

        public int DigitsToRemove { get; set; }

        public string AppliedPrefix { get; set; }

        public string IgnoredChar { get; set; }

        public bool RemoveNonDigits { get; set; }

        public bool ApplyAfterNonDigits { get; set; }
    }
}
