namespace Sytanex.TORTEDOR.Services.Directory
{
    /// <summary>
    /// A directory read from a server: the connection string names it, the user name and password
    /// sign in, the search filter says what to read and the field mapping names the fields.
    /// </summary>
    public abstract class ConnectedDirectoryService : CachedDirectoryService
    {
        public string ConnectionString
        {
            get { return Settings.ConnectionString; }
            set { Settings.ConnectionString = value; }
        }

        public string UserName
        {
            get { return Settings.UserName; }
            set { Settings.UserName = value; }
        }

        public string Password
        {
            get { return Settings.Password; }
            set { Settings.Password = value; }
        }

        public string SearchFilter
        {
            get { return Settings.SearchFilter; }
            set { Settings.SearchFilter = value; }
        }

        public string FieldMapping
        {
            get { return Settings.FieldMapping; }
            set { Settings.FieldMapping = value; }
        }
    }
}
