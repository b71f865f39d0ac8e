namespace Sytanex.TORTEDOR.Models.States
{
    /// <summary>
    /// Where the calls to a monitored number are forwarded.
    /// </summary>
    public enum CallForwardStates
    {
        NotEnabled,
        ToNumber,
        ToVoiceMail
    }
}
