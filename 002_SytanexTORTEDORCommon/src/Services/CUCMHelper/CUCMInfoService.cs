using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Linq;
using Sytanex.TORTEDOR.Models.Entities;

namespace Sytanex.TORTEDOR.Services.CUCMHelper
{
    /// <summary>
    /// What the call manager tells about itself over AXL: its version and its dial rules. A failed
    /// request throws AXLAPI.AXLException.
    /// </summary>
    public class CUCMInfoService
    {
        private CUCMInfoService()
        {
        }

        public static CUCMInfoService Instance { get; } = new CUCMInfoService();

        public enum DialRuleType
        {
            /// <summary>The application dial rules, applied to dialled numbers.</summary>
            DIAL_RULE,
            /// <summary>The directory lookup rules, applied to numbers before a lookup.</summary>
            DIRECTORY_RULE
        }

        /// <summary>
        /// The parts of the call manager's version ("12.5.1.11900-146" gives 12, 5, 1 and
        /// 11900-146); null when it tells none.
        /// </summary>
        public static string[] GetCUCMVersion()
        {
            var version = (string)AxlService.Instance.Request(AxlService.NewRequest("getCCMVersion"))
                .Element("componentVersion")?.Element("version");
            return version?.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// The JTAPI version that goes with the call manager: the first two parts of its version.
        /// </summary>
        public static string GetJTAPIVersion()
        {
            var parts = GetCUCMVersion();
            return parts == null ? null : string.Join(".", parts.Take(2));
        }

        public ObservableCollection<DialRule> GetDialRules(DialRuleType type)
        {
            var operation = type == DialRuleType.DIAL_RULE ? "listApplicationDialRules" : "listDirectoryLookupDialRules";
            var rules = AxlService.Instance.Request(AxlService.NewRequest(operation)).Elements("dialRule");
            return new ObservableCollection<DialRule>(rules.Select(r => new DialRule
            {
                Name = (string)r.Element("name"),
                Prefix = (string)r.Element("numberBeginsWith"),
                NumberOfDigits = (string)r.Element("numberOfDigits"),
                DigitsToRemove = (int?)r.Element("digitsToBeRemoved") ?? 0,
                AppliedPrefix = (string)r.Element("prefixPattern")
            }));
        }
    }
}
