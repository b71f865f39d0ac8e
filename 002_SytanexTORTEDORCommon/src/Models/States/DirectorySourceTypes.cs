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
        ExchangeDirectory,
        // Named by the speed-dial grid, which shows no Exchange column for it; no service reads it.
        SYTANEX
    }
}
