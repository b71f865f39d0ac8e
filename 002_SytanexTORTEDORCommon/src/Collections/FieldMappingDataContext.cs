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
    /// in the directory (IsVisible). It shows copies of the mappings given (or of those in use);
    /// Apply gives them the choice.
    /// </summary>
    public class FieldMappingDataContext
    {
        private readonly List<FieldMapping> _originals = new List<FieldMapping>();

        public FieldMappingDataContext()
            : this(FieldMappingService.GetMappingsList())
        {
        }

        public FieldMappingDataContext(IEnumerable<FieldMapping> mappings)
        {
            FieldMappings = new ObservableCollection<FieldMapping>();
            foreach (var mapping in mappings)
            {
                Add(mapping, mapping.SampleData);
            }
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
            _originals.Clear();
            foreach (var mapping in mappings)
            {
                Add(FieldMappingService.GetMappingsList().First(m => m.PropertyName == mapping.PropertyName), mapping.SampleData);
            }
        }

        /// <summary>
        /// Gives the mappings the ticks chosen (OK); until then they keep theirs.
        /// </summary>
        public void Apply()
        {
            for (var i = 0; i < _originals.Count; i++)
            {
                _originals[i].IsVisible = FieldMappings[i].IsVisible;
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

        private void Add(FieldMapping mapping, string sampleData)
        {
            _originals.Add(mapping);
            FieldMappings.Add(new FieldMapping(mapping.PropertyName, mapping.MappedName, mapping.HeaderText, mapping.FieldType, sampleData) { IsVisible = mapping.IsVisible, Width = mapping.Width });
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
