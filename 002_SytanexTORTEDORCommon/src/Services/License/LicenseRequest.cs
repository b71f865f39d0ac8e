namespace Sytanex.TORTEDOR.Services.License
{
    /// <summary>
    /// The contact data sent with a licence request.
    /// </summary>
    public class LicenseRequest
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Organization { get; set; }
    }
}
