namespace Sytanex.TORTEDOR.Collections.Desktop
{
    /// <summary>
    /// A call-log tab: the calls it lists.
    /// </summary>
    public class CallDataContext
    {
        public CallLogListContainer Calls { get; } = new CallLogListContainer();
    }
}
