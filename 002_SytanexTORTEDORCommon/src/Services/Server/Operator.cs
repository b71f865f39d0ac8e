namespace Sytanex.TORTEDOR.Services.Server
{
    /// <summary>
    /// The operator signed in on the management server.
    /// </summary>
    public class Operator
    {
        /// <summary>The id that marks what the operator owns on the server (speed-dial tabs).</summary>
        public string Id { get; set; }

        public string Name { get; set; }
    }
}
