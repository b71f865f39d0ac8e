namespace Sytanex.TORTEDOR.Models.States
{
    /// <summary>
    /// Results of a licence check or of a licence request: the upper-case states answer a volume
    /// licence request (LicenseForm), the others a trial request (TrialActivationForm).
    /// </summary>
    public enum LicenseCheckStates
    {
        VALID,
        FAIL,
        EXPIRED,
        REVOKED,
        MAXOUT,
        ALREADY_USED,
        FILE_GENERATED_AND_VALID,
        FILE_GENERATED_AND_VALID_BUT_EXISTING_LICENSEKEY_WITHOUT_FILE,
        Success,
        MachineChanged,
        ResourceActivated,
        LicenseExpired,
        LicenseRevoked,
        LicenseCopied,
        InvalidHardwareID,
        MaxActivationReached,
        InternetConnectionFailed
    }
}
