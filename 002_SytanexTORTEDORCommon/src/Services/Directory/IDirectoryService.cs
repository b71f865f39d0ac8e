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
        #region The source

        DirectorySourceTypes GetServiceType();

        /// <summary>
        /// What the service is built from; the profile stores it.
        /// </summary>
        DirectorySourceSettings Settings { get; }

        /// <summary>
        /// A new service of the same kind with a copy of the settings and nothing read yet.
        /// </summary>
        CachedDirectoryService CopyService();

        #endregion

        #region Reading the source

        /// <summary>
        /// Set once the source has been read.
        /// </summary>
        bool IsRefreshed { get; }

        /// <summary>
        /// Reads the source now.
        /// </summary>
        void Refresh();

        /// <summary>
        /// Reads the source at once, in the background, and again at every refresh interval.
        /// </summary>
        void StartRefreshing();

        void StopRefreshing();

        #endregion

        #region Search

        /// <summary>
        /// The contacts whose name or number holds the text, of the department (all for an empty
        /// text or department).
        /// </summary>
        List<DirectoryEntity> Search(string text, string department);

        /// <summary>
        /// The departments of the contacts, in order.
        /// </summary>
        List<string> GetDepartments();

        /// <summary>
        /// The contacts one of whose numbers is the number.
        /// </summary>
        List<DirectoryEntity> GetMatchEntities(string number);

        /// <summary>
        /// The contacts of that name one of whose numbers is the number.
        /// </summary>
        List<DirectoryEntity> GetMatchEntities(string name, string number);

        /// <summary>
        /// The contacts that match every criterion given; empty ones are left out.
        /// </summary>
        List<DirectoryEntity> GetMatchEntities(string name, string number, string department, string email);

        #endregion
    }
}
