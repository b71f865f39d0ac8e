namespace Sytanex.TORTEDOR.Models.Entities
{
    /// <summary>
    /// The data context of the device page and of the wizard's Next button on that step; the page
    /// keeps its state in its controls.
    /// </summary>
    public class DeviceOptionsModel
    {
    }
}
