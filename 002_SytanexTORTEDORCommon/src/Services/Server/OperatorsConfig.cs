using Sytanex.TORTEDOR.Services.Profiles;

namespace Sytanex.TORTEDOR.Services.Server
{
    /// <summary>
    /// The configuration the management server keeps for an operator: who the operator is and the
    /// profile the console runs with.
    /// </summary>
    public class OperatorsConfig
    {
        public Operator op { get; set; }

        public Profile Profile { get; set; }
    }
}
