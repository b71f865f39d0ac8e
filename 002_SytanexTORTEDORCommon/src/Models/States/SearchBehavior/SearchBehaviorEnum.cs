namespace Sytanex.TORTEDOR.Models.States.SearchBehavior
{
    /// <summary>
    /// How a speed-dial search matches the typed text.
    /// </summary>
    public enum SearchBehaviorEnum
    {
        Contains,
        ExactlyTheSame
    }
}
