namespace Sytanex.TORTEDOR.Services.Directory
{
    /// <summary>
    /// The directory source of the profile. It is not serialized; the profile keeps its
    /// DirectorySourceSettings instead.
    /// </summary>
    public interface IDirectoryService
    {
    }
}
