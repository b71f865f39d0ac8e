using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sytanex.Logging;

namespace Sytanex.TORTEDOR.Services.Config
{
    /// <summary>
    /// Keeps the user's option values (name and number) in a file under the local data folder.
    /// </summary>
    public class UserConfigParametersService
    {
        private const string FileName = "UserConfigParameters.txt";

        private static readonly UserConfigParametersService _current = new UserConfigParametersService();

        public static UserConfigParametersService Current => _current;

        /// <summary>Writes one "name=value" line per entry; false when the file cannot be written.</summary>
        public bool SaveDictionary(Dictionary<string, int> parameters)
        {
            try
            {
                var folder = ApplicationConfigurationService.Current.LocalDataDirectory;
                System.IO.Directory.CreateDirectory(folder);
                File.WriteAllLines(Path.Combine(folder, FileName), parameters.Select(p => p.Key + "=" + p.Value));
                return true;
            }
            catch (IOException e)
            {
                Logger.Log("UserConfigParametersService.SaveDictionary : " + e.Message, Logger.LEVEL.ERROR);
                return false;
            }
        }
    }
}
