/*
 * Keeps one shared list of FieldMapping objects for the current local data folder. Mappings builds
 * it on first use, from FieldMappings.xml when that file exists and from the defaults otherwise,
 * and builds it again whenever LocalDataDirectory names another folder. GetMappingsList and
 * SetColumnsWidth work on that same list in place, and their changes stay in memory until
 * SaveCurrentMappingList writes the whole list back. WriteMapping and ReadMappings must keep the
 * same attributes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Sytanex.Logging;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Services.Config;

namespace Sytanex.TORTEDOR.Services.FieldMappings
{
    /// <summary>
    /// The directory field mappings: the defaults, and the current list kept in FieldMappings.xml
    /// in the local data folder (the defaults until one is saved).
    /// </summary>
    public static class FieldMappingService
    {
        private const string MappingsFileName = "FieldMappings.xml";

        /// <summary>
        /// Null until Mappings first runs; _mappingsFile holds the path this list was loaded for.
        /// </summary>
        private static List<FieldMapping> _mappings;
        private static string _mappingsFile;

        private static string MappingsFile
        {
            get { return Path.Combine(ApplicationConfigurationService.Current.LocalDataDirectory, MappingsFileName); }
        }

        /// <summary>
        /// The current list, read from the file of the local data folder when that folder is new.
        /// </summary>
        private static List<FieldMapping> Mappings
        {
            get
            {
                // Example: if the folder changes from A to B, the paths differ, so B's file or the
                // defaults replace A's list, and width changes not yet saved are lost.
                if (_mappings == null || _mappingsFile != MappingsFile)
                {
                    _mappingsFile = MappingsFile;
                    // A file that is not well-formed XML, or that ReadMappings cannot parse,
                    // throws here, and no method of this class catches that exception.
                    _mappings = File.Exists(_mappingsFile) ? ReadMappings(XElement.Load(_mappingsFile)) : GetDefaultMappingsList().ToList();
                }
                return _mappings;
            }
        }

        /// <summary>New default mappings on every call, so callers may change them.</summary>
        public static IEnumerable<FieldMapping> GetDefaultMappingsList()
        {
            LanguageService texts = LanguageService.Current;
            return new List<FieldMapping>
            {
                Default("FirstName", texts.FieldMappingServiceMappingNameFirstName, FieldTypes.Text),
                Default("LastName", texts.FieldMappingServiceMappingNameLastName, FieldTypes.Text),
                Default("Title", texts.FieldMappingServiceMappingNameTitle, FieldTypes.Text),
                Default("Department", texts.FieldMappingServiceMappingNameDepartment, FieldTypes.Department),
                Default("Mail", texts.FieldMappingServiceMappingNameEmail, FieldTypes.Email),
                Default("PhoneNBR", texts.FieldMappingServiceMappingNameBusinessNumber, FieldTypes.Number),
                Default("MobileNBR", texts.FieldMappingServiceMappingNameMobileNumber, FieldTypes.Number),
                Default("HomeNBR", texts.FieldMappingServiceMappingNameHomeNumber, FieldTypes.Number),
                Default("ManagerId", texts.FieldMappingServiceMappingNameManagerId, FieldTypes.Text),
                Default("PartitionName", texts.FieldMappingServiceMappingNamePartition, FieldTypes.Partition)
            };
        }

        public static IEnumerable<FieldMapping> GetMappingsList()
        {
            // Returns the cached list itself, so changes a caller makes to its mappings are seen
            // by later calls and written by SaveCurrentMappingList.
            return Mappings;
        }

        public static string GetMappedColumnHeaderText(FieldMapping mapping)
        {
            return mapping.HeaderText;
        }

        /// <summary>Sets the width of each mapping whose property name is a key.</summary>
        public static void SetColumnsWidth(Dictionary<string, double> widths)
        {
            // widths must not be null. Example: {"Mail": 180} sets only the Mail mapping's width;
            // every other mapping keeps its width, and keys that match no PropertyName are
            // ignored.
            foreach (FieldMapping mapping in Mappings)
            {
                double width;
                if (widths.TryGetValue(mapping.PropertyName, out width))
                {
                    mapping.Width = width;
                }
            }
        }

        /// <summary>Writes the current list; false when the file cannot be written.</summary>
        public static bool SaveCurrentMappingList()
        {
            // Only IOException and UnauthorizedAccessException become false; any other exception
            // reaches the caller.
            try
            {
                List<FieldMapping> mappings = Mappings;
                System.IO.Directory.CreateDirectory(ApplicationConfigurationService.Current.LocalDataDirectory);
                // Overwrites the file with a FieldMappings root that holds one FieldMapping
                // element per mapping, in list order.
                new XElement("FieldMappings", mappings.Select(WriteMapping)).Save(MappingsFile);
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
            {
                Logger.Log("FieldMappingService.SaveCurrentMappingList : " + e.Message, Logger.LEVEL.ERROR);
                return false;
            }
        }

        private static FieldMapping Default(string propertyName, string name, FieldTypes fieldType)
        {
            return new FieldMapping(propertyName, name, name, fieldType, null);
        }

        private static XElement WriteMapping(FieldMapping mapping)
        {
            // XAttribute throws on a null value, so MappedName and HeaderText must be set. The
            // enum is written by name for Enum.Parse, and the bool and double are written in XML
            // form for the casts in ReadMappings.
            return new XElement("FieldMapping",
                new XAttribute("PropertyName", mapping.PropertyName),
                new XAttribute("MappedName", mapping.MappedName),
                new XAttribute("HeaderText", mapping.HeaderText),
                new XAttribute("FieldType", mapping.FieldType),
                new XAttribute("IsVisible", mapping.IsVisible),
                new XAttribute("Width", mapping.Width));
        }

        private static List<FieldMapping> ReadMappings(XElement root)
        {
            // Elements with other names are skipped, and an empty root gives an empty list, not
            // the defaults. A missing text attribute reads as null, but a missing FieldType,
            // IsVisible or Width attribute throws.
            return root.Elements("FieldMapping").Select(m => new FieldMapping(
                (string)m.Attribute("PropertyName"),
                (string)m.Attribute("MappedName"),
                (string)m.Attribute("HeaderText"),
                (FieldTypes)Enum.Parse(typeof(FieldTypes), (string)m.Attribute("FieldType")),
                null)
            {
                IsVisible = (bool)m.Attribute("IsVisible"),
                Width = (double)m.Attribute("Width")
            }).ToList();
        }
    }
}
