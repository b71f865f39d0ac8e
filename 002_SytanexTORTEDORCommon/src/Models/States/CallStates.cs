namespace Sytanex.TORTEDOR.Models.States
{
    /// <summary>
    /// The state of a call on a monitored line.
    /// </summary>
    public enum CallStates
    {
        /// <summary>An incoming call alerting on the line.</summary>
        Ringing,

        /// <summary>A call the line made that is not answered yet.</summary>
        OutboundDialling,

        /// <summary>The parties talk.</summary>
        Active,

        OnHold,

        // The other names the files use for the same states.
        Ringin = Ringing,
        Connected = Active
    }
}
