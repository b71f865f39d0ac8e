using System.Collections.Generic;
using System.IO;
using System.Linq;
using LumenWorks.Framework.IO.Csv;
using Sytanex.TORTEDOR.Models.Entities.Directories;
using Sytanex.TORTEDOR.Models.States;
using Sytanex.TORTEDOR.Services.FieldMappings;

namespace Sytanex.TORTEDOR.Services.Directory
{
    /// <summary>
    /// A directory read from a CSV file whose header row names the fields as the field mappings
    /// do (MappedName); a column that no mapping names is left out.
    /// </summary>
    public class CSVDirectoryService : CachedDirectoryService
    {
        public string CSVFilePath
        {
            get { return Settings.CSVFilePath; }
            set { Settings.CSVFilePath = value; }
        }

        public override DirectorySourceTypes GetServiceType()
        {
            return DirectorySourceTypes.CSV;
        }

        protected override List<DirectoryEntity> ReadEntities()
        {
            return ReadFile(CSVFilePath);
        }

        /// <summary>
        /// The contacts of a CSV file; the file may be open in another program.
        /// </summary>
        internal static List<DirectoryEntity> ReadFile(string path)
        {
            var entities = new List<DirectoryEntity>();
            using (var file = new StreamReader(File.Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            using (var csv = new CsvReader(file, true))
            {
                var headers = csv.GetFieldHeaders();
                var mappings = FieldMappingService.GetMappingsList().Where(m => headers.Contains(m.MappedName)).ToList();
                while (csv.ReadNextRecord())
                {
                    var entity = new DirectoryEntity();
                    foreach (var mapping in mappings)
                    {
                        SetValue(entity, mapping.PropertyName, csv[mapping.MappedName]);
                    }
                    entities.Add(entity);
                }
            }
            return entities;
        }
    }
}
