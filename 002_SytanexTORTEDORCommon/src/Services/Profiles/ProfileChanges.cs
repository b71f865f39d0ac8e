namespace Sytanex.TORTEDOR.Services.Profiles
{
    /// <summary>
    /// The changes between the profile the options opened with and the one they give back that
    /// make the console or its services start anew.
    /// </summary>
    public static class ProfileChanges
    {
        /// <summary>
        /// Switching between a server-managed and a locally configured console restarts the
        /// console, so its sign-in starts anew.
        /// </summary>
        public static bool NeedsConsoleRestart(Profile before, Profile after)
        {
            return before.IsConsoleManegedByServer != after.IsConsoleManegedByServer;
        }

        /// <summary>
        /// The management server settings changed for a console that is, or was, managed by the
        /// server; those of a locally configured console are not used.
        /// </summary>
        public static bool IsServerOptionChanged(Profile before, Profile after)
        {
            if (!before.IsConsoleManegedByServer && !after.IsConsoleManegedByServer)
                return false;
            return NeedsConsoleRestart(before, after)
                || before.Aco4XWepApiPath != after.Aco4XWepApiPath
                || before.IsServerMultiTenant != after.IsServerMultiTenant
                || (before.TenantId ?? "") != (after.TenantId ?? "");
        }
    }
}
