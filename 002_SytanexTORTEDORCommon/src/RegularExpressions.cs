namespace Sytanex.TORTEDOR.Common
{
    public static class RegularExpressions
    {
        /// <summary>
        /// Accepts one or more of digits and the dialling symbols listed; an empty string does not
        /// match.
        /// </summary>
        public const string regexDialInput = @"^[0-9\-\)\(\[\]\'X\^\!\?\+\*\#]+$";
        /// <summary>
        /// The "{0}" is a format placeholder, so this pattern is meant to go through string.Format
        /// with an extra allowed character.
        /// </summary>
        public const string regexDialInputWithExtraDigit = @"^[0-9\-\)\(\[\]\'X\^\!\?\+\*\#{0}]+$";
        public const string ldapConnectionString = @"^(LDAP://([\w]+/)?(CN=['\w\s\-\&amp;]+,)*(OU=['\w\s\-\&amp;]+,)*(DC=['\w\s\-\&amp;]+[,]*)+)$";
        /// <summary>
        /// The whole group is optional, so an empty string matches; a non-empty name must end in a
        /// letter or digit. Before that, each character outside a-z and 0-9 follows one inside them,
        /// so every name is read in one pass.
        /// </summary>
        public const string userName = @"^([a-z0-9](?:[\w.\--[a-z0-9]]?[a-z0-9])*[\w.\--[a-z0-9]]?[^\W_])?$";
        public const string ldapConnectionStringPath = @"^((([a-zA-Z0-9]([a-zA-Z0-9\-]{0,61}[a-zA-Z0-9])?\.)+[a-zA-Z]{2,6}/(DC=['\w\d\s\-\&amp;]+[,]*){2,})|((\d{1,2}|1\d\d|2[0-4]\d|25[0-5])\.(\d{1,2}|1\d\d|2[0-4]\d|25[0-5])\.(\d{1,2}|1\d\d|2[0-4]\d|25[0-5])\.(\d{1,2}|1\d\d|2[0-4]\d|25[0-5])/((OU=['\w\d\s\-\&amp;]+[,]*){2,})|((CN=['\w\d\s\-\&amp;]+[,]*){2,})|((DC=['\w\d\s\-\&amp;]+[,]*){2,}))|((DC=['\w\d\s\-\&amp;]+[,]*){2,})|((DC=['\w\d\s\-\&amp;]+[,]*){2,}))$";
    }
}
