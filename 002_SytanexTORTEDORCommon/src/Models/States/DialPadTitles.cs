namespace Sytanex.TORTEDOR.Models.States
{
    /// <summary>
    /// The title of a dial pad.
    /// </summary>
    public enum DialPadTitles
    {
        MakeCall,
        PlaceCall,
        DestinationNumber,
        Transfer,
        CompleteTransfer,
        Conference,
        CompleteConference
    }
}
