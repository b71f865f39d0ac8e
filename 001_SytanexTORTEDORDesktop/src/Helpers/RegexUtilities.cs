using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Sytanex.TORTEDOR.Desktop.Helpers
{
    /// <summary>
    /// Regex utilities class to validate url and email.
    /// </summary>
    public class RegexUtilities
    {
        #region Constructors
        /// <summary>
        /// Static instance which is a refrence to this single instance of the class and is initialized once.
        /// </summary>
        static readonly RegexUtilities _current = new RegexUtilities();
        #endregion

        #region Properties
        /// <summary>
        /// Static Instance Property, which can be used to access this single instance of the class.
        /// </summary>
        public static RegexUtilities Current
        {
            get { return _current; }
        }
        #endregion

        private bool invalid = false;

        /// <summary>
        /// Confirm the strIn is valid email address.
        /// </summary>
        /// <param name="strIn"></param>
        /// <returns> True/False</returns>
        public bool IsValidEmail(string strIn)
        {
            // The instance is shared and DomainMapper sets this flag, so without the reset one bad
            // domain would fail every later call.
            invalid = false;
            if (String.IsNullOrEmpty(strIn))
                return false;

            // Use IdnMapping class to convert Unicode domain names.
            strIn = Regex.Replace(strIn, @"(@)(.+)$", this.DomainMapper);
            if (invalid)
                return false;
            // Return true if strIn is in valid e-mail format.
            return Regex.IsMatch(strIn,
                   @"^(?(.*\@\.)|([^\s\@]+\@([^\s\@]+\.)+[^\s\@]+))$",
                   RegexOptions.IgnoreCase);
        }

        /// <summary>
        /// Get the domain name
        /// </summary>
        /// <param name="match"> RegexMatch</param>
        /// <returns>Domain name</returns>
        private string DomainMapper(Match match)
        {
            // IdnMapping class with default property values.
            IdnMapping idn = new IdnMapping();

            string domainName = match.Groups[2].Value;
            try
            {
                domainName = idn.GetAscii(domainName);
            }
            catch (ArgumentException)
            {
                // Flagging rather than throwing lets Replace finish. IsValidEmail then returns
                // false.
                invalid = true;
            }
            return match.Groups[1].Value + domainName;
        }
    }
}
