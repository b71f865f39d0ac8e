using System.Collections.Generic;
using Sytanex.TORTEDOR.Models.Entities.Directories;
using Sytanex.TORTEDOR.Models.States;

namespace Sytanex.TORTEDOR.Services.Directory
{
    /// <summary>
    /// The directory source of the profile. It is not serialized; the profile keeps its
    /// DirectorySourceSettings instead.
    /// </summary>
    public interface IDirectoryService
    {
        DirectorySourceTypes GetServiceType();

        /// <summary>
        /// The contacts with the number.
        /// </summary>
        List<DirectoryEntity> GetMatchEntities(string number);

        /// <summary>
        /// The contacts with the name and the number.
        /// </summary>
        List<DirectoryEntity> GetMatchEntities(string name, string number);

        /// <summary>
        /// The contacts that match every value given that is not empty.
        /// </summary>
        List<DirectoryEntity> GetMatchEntities(string name, string number, string department, string email);
    }
}
