namespace Sytanex.TORTEDOR.Models.States
{
    /// <summary>
    /// What the OK button of a dial pad does.
    /// </summary>
    public enum DialPadButtonStates
    {
        Inactive,
        DialMakeCall,
        DialTransferCall,
        DialConsultCall,
        DialConferenceCall,
        InitiateOutboundCall,
        Transfer,
        Conference,
        ConsultConference
    }
}
