namespace Sytanex.TORTEDOR.Models.States
{
    /// <summary>
    /// The kinds of directory source a profile can hold.
    /// </summary>
    public enum DirectorySourceTypes
    {
        CUCM,
        CSV,
        LDAP,
        MySQL,
        MSSQL,
        Remote,
        UDS,
        SYTANEX
    }
}
