using System;
using System.Linq;

namespace Sytanex.TORTEDOR.Models.Entities
{
    /// <summary>
    /// A rule that rewrites a dialled or looked-up number, as the profile keeps it. A number matches
    /// when, after the ignored characters are taken out, it starts with Prefix and has
    /// NumberOfDigits characters; it is then rewritten by removing DigitsToRemove leading digits and
    /// putting AppliedPrefix in front. RemoveNonDigits strips everything but digits, before the
    /// match when ApplyAfterNonDigits is set, else from the result.
    /// </summary>
    public class DialRule : ICloneable
    {
        public string Name { get; set; }

        public string Prefix { get; set; }

        public string NumberOfDigits { get; set; }

        public int DigitsToRemove { get; set; }

        public string AppliedPrefix { get; set; }

        public string IgnoredChar { get; set; }

        public bool RemoveNonDigits { get; set; }

        public bool ApplyAfterNonDigits { get; set; }

        public bool IsMatch(string number)
        {
            return Match(number) != null;
        }

        /// <summary>The rewritten number, or the number unchanged when the rule does not match.</summary>
        public string TransformNumber(string number)
        {
            var matched = Match(number);
            if (matched == null)
                return number;
            var result = (AppliedPrefix ?? string.Empty) + matched.Substring(Math.Min(Math.Max(DigitsToRemove, 0), matched.Length));
            return RemoveNonDigits && !ApplyAfterNonDigits ? DigitsOnly(result) : result;
        }

        /// <summary>The number as the rule compares it, or null when it does not match.</summary>
        private string Match(string number)
        {
            if (number == null)
                return null;
            var cleaned = new string(number.Where(c => (IgnoredChar ?? string.Empty).IndexOf(c) < 0).ToArray());
            if (RemoveNonDigits && ApplyAfterNonDigits)
                cleaned = DigitsOnly(cleaned);
            int digits;
            if (!cleaned.StartsWith(Prefix ?? string.Empty, StringComparison.Ordinal)
                || (int.TryParse(NumberOfDigits, out digits) && cleaned.Length != digits))
                return null;
            return cleaned;
        }

        private static string DigitsOnly(string number)
        {
            return new string(number.Where(char.IsDigit).ToArray());
        }

        public object Clone()
        {
            return MemberwiseClone();
        }

        public override bool Equals(object obj)
        {
            var other = obj as DialRule;
            return other != null && Name == other.Name && Prefix == other.Prefix && NumberOfDigits == other.NumberOfDigits
                && DigitsToRemove == other.DigitsToRemove && AppliedPrefix == other.AppliedPrefix && IgnoredChar == other.IgnoredChar
                && RemoveNonDigits == other.RemoveNonDigits && ApplyAfterNonDigits == other.ApplyAfterNonDigits;
        }

        public override int GetHashCode()
        {
            return (Name ?? string.Empty).GetHashCode() ^ (Prefix ?? string.Empty).GetHashCode() ^ DigitsToRemove;
        }
    }
}
