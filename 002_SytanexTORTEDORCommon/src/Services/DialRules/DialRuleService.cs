using Sytanex.TORTEDOR.Services.Config;

namespace Sytanex.TORTEDOR.Services.DialRules
{
    /// <summary>
    /// Applies the profile's dial rules to a number before it is dialled: the first rule, in the
    /// profile's order, that matches rewrites it; a number no rule matches is dialled as it is.
    /// </summary>
    public class DialRuleService
    {
        private static readonly DialRuleService _current = new DialRuleService();

        public static DialRuleService Current => _current;

        public string ApplyDialRules(string number)
        {
            var rules = ProfileConfigurationService.Current.Profile.DialRules;
            if (rules == null)
                return number;
            foreach (var rule in rules)
            {
                if (rule.IsMatch(number))
                    return rule.TransformNumber(number);
            }
            return number;
        }
    }
}
