using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Sytanex.TORTEDOR.Models.Entities;
using Sytanex.TORTEDOR.Services.Config;
using Sytanex.TORTEDOR.Services.FieldMappings;

namespace Sytanex.TORTEDOR.Collections
{
    /// <summary>
    /// The field mapper: the mappings of a source's fields, each with a sample and whether it is
    /// in the directory (IsVisible). The mappings shown are those in use, so the choice is kept.
    /// </summary>
    public class FieldMappingDataContext
    {
        public FieldMappingDataContext()
            : this(FieldMappingService.GetMappingsList())
        {
        }

        public FieldMappingDataContext(IEnumerable<FieldMapping> mappings)
        {
            FieldMappings = new ObservableCollection<FieldMapping>(mappings);
        }

        public ObservableCollection<FieldMapping> FieldMappings { get; }

        /// <summary>
        /// What IsManadatoryViolated found.
        /// </summary>
        public string ErrorString { get; private set; }

        /// <summary>
        /// Shows the mappings in use of the given ones' properties, with the given samples.
        /// </summary>
        public void SetFieldMappings(IEnumerable<FieldMapping> mappings)
        {
            FieldMappings.Clear();
            foreach (var mapping in mappings)
            {
                var current = FieldMappingService.GetMappingsList().First(m => m.PropertyName == mapping.PropertyName);
                current.SampleData = mapping.SampleData;
                FieldMappings.Add(current);
            }
        }

        /// <summary>
        /// Whether the directory lacks the business number, or both the first and the last name;
        /// ErrorString then tells which.
        /// </summary>
        public bool IsManadatoryViolated()
        {
            var texts = LanguageService.Current;
            ErrorString = null;
            if (!IsInDirectory("PhoneNBR"))
            {
                ErrorString = Header("PhoneNBR") + " " + texts.FieldMappingDataContextMandataryStringMandatatoryField;
            }
            else if (!IsInDirectory("FirstName") && !IsInDirectory("LastName"))
            {
                ErrorString = Header("FirstName") + " " + texts.FieldMappingDataContextMandataryStringOr + " " + Header("LastName") + " "
                    + texts.FieldMappingDataContextMandataryStringShouldHaveAtLeast;
            }
            return ErrorString != null;
        }

        private bool IsInDirectory(string propertyName)
        {
            return FieldMappings.Any(m => m.PropertyName == propertyName && m.IsVisible);
        }

        private static string Header(string propertyName)
        {
            return FieldMappingService.GetDefaultMappingsList().First(m => m.PropertyName == propertyName).HeaderText;
        }
    }
}
